/*
 * Receives animation events on a child model and passes each one to the AttackController or
 * MovingTurret on its parent; DestroyParent removes the whole parent object.
 */
using UnityEngine;

public class AnimationEventsController : BaseObject
{
	private AttackController attackController;
	private MovingTurret movingTurret;

	/// <summary>
	/// Both components are looked up once here, so the parent must carry them before any event
	/// fires.
	/// </summary>
	void Awake()
	{
		attackController = transform.parent.GetComponent<AttackController>();
		movingTurret = transform.parent.GetComponent<MovingTurret>();
	}

	public void ShowBlood()
	{
		movingTurret.ShowBlood();
	}

	public void Shot()
	{
		attackController.AttackShot();
	}

	public void AttackEnded()
	{
		attackController.EndAttack();
	}

	public void RemoveObject()
	{
		movingTurret.DestroyGO();
	}

	public void ShowSwordEffect()
	{
		movingTurret.ShowSwordEffect();
	}

	public void HideSwordEffect()
	{
		movingTurret.HideSwordEffect();
	}

	public void ShowSecSwordEffect(){
		movingTurret.ShowSecSwordEffect();
	}

	public void HideSecSwordEffect(){
		movingTurret.HideSecSwordEffect();
	}

	public void DestroyParent()
	{
		Destroy(transform.parent.gameObject);
	}

	public void CreateArrow()
	{

	}
}
