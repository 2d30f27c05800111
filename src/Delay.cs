/*
 * Runs one stored callback once accumulated frame time passes the set delay, then removes itself.
 * Now fires it early, and Dell cancels it without calling it.
 */
using UnityEngine;

public class Delay : MonoBehaviour
{
	float			_time;
	
	float			curTime;
	
	public delegate	void Function();
	
	Function		_deferredAction;
	
	//Задержка (на время в слоей)
	void Update()
	{
		curTime += Time.deltaTime;
		
		if (curTime > _time)
			Now();
	}
	
	public void addOperation(float time, Function action)
	{
		this._time			= time;
		curTime				= 0;
		this._deferredAction = action;
	}
	
	public void addTime(float time)
	{
		_time += time;
	}
	
	public void Now()
	{
		// Moving the limit ahead stops Update from firing again before Destroy takes effect.
		_time				+= 100;
		if (this._deferredAction != null)
			this._deferredAction();
		Destroy (this);
	}
	
	public void Dell()
	{
		_time				+= 100;
		this._deferredAction = null;
		Destroy (this);
	}
}
