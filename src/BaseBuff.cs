/*
 * Base for timed effects added as components beside a MovingTurret. Start finds the turret and
 * calls SetBuff. Update counts scaled time until duration is reached, and then EndBuff raises
 * event_buffEnded, removes the visual effect and destroys the component. AddBuff picks the class
 * by name; a request for a class already present calls UpdateBuff on the existing one instead of
 * adding a second.
 */
using UnityEngine;

public class BaseBuff : BaseObject
{
	public event Delegate_ValueChanged<BaseBuff> event_buffEnded;

	public float duration = 3f;
	float curDuration = 0f;
	
	protected MovingTurret target;
	
	GameObject effect;
	
	protected virtual void SetBuff() 
	{
		CreateEffect ();	
	}
	
	protected virtual void EndBuff()
	{
		if ( event_buffEnded != null )
			event_buffEnded( this );

		DeleteEffect();

		Destroy( this );
	}
	
	protected virtual void PerUpdateAction() { }
	
	protected virtual void UpdateBuff() { }
	
	
	void Start() 
	{
		target = GetComponent<MovingTurret>();

		SetBuff();
	}
	
	void CreateEffect()
	{
		DeleteEffect();
		// The prefab path is the runtime class name, e.g. Prefabs/Buffs/SpeedBuff, and the effect
		// is parented to the buff's own object.
		effect = Instantiate (Resources.Load ("Prefabs/Buffs/" + this.GetType().ToString()), target.transform.position, new Quaternion (0, 0, 0, 0)) as GameObject;
		effect.transform.parent = transform;
		effect.transform.position = target.transform.position;
	}
	
	void DeleteEffect()
	{
		Destroy (effect);
	}
	
	
	void Update()
	{
		if (Time.timeScale != 0)
			PerUpdateAction ();

		curDuration += Time.deltaTime;
		if ( curDuration >= duration )
		{
			EndBuff();
		}
	}

	public void ResetDelay()
	{
		curDuration = 0f;
	}
	
	public static void AddBuff( MovingTurret target, string newbuffClassName )
	{
		var BuffList = target.GetComponents<BaseBuff> ();
		BaseBuff buff = null;
		foreach (var b in BuffList) 
		{
			if ( b.GetType().ToString() == newbuffClassName )
			{
				buff = b;
				break;
			}
		}
		
		if (buff != null)
			buff.UpdateBuff ();
		else
			target.gameObject.AddComponent (newbuffClassName);
	}
}
