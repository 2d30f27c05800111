/*
 * Turns the shown hero model around its Y axis as the user drags, and a short tap queues a new
 * turn. targetY holds the angle still to turn and passedY the part already done. Update eases
 * passedY toward targetY and applies each step to the model, clearing both values once the target
 * is reached or passed. showModel activates one of four models, faces it to 0 and queues a 180
 * degree turn. runtime points at the last awakened instance.
 */
using UnityEngine;

/// <summary>
/// Manages hero model holder transform and visual appearene.
/// </summary>
public class Inventory_HeroVisual : MonoBehaviour
{
	#region Static members
	public static Inventory_HeroVisual runtime = null;
	#endregion
	
    public Transform modelArcher;
    public Transform modelBarbarian;
    public Transform modelKnight;
    public Transform modelMage;
	private Transform curHero = null;
	
	/// <summary>
	/// Target Y transform rotation angle in degrees.
	/// </summary>
	public float targetY = 0f;
	/// <summary>
	/// Passed rotation angle in degrees.
	/// </summary>
	public float passedY = 0f;
	/// <summary>
	/// Linear speed of hero model rotation during lerp to target.
	/// </summary>
	public float speed;
	private float deltaDuringPress = 0f;
	
	private bool isPressed = false;
	
	private void OnDrag(Vector2 delta)
	{
		// Scaled to a 1024 pixel wide screen: on a 2048 wide screen, 10 px of drag adds 5 degrees.
		targetY += delta.x * 1024f / Screen.width;
		deltaDuringPress += delta.magnitude * 1024f / Screen.width;
	}
	private void OnPress(bool isPressed)
	{
		if (curHero == null)
		{
			return;
		}
		
		if (this.isPressed && !isPressed)
		{
			// A total drag under 20 scaled units counts as a tap. eulerAngles.y runs from 0 to
			// 360, so the queued turn lies between -180 and 180.
			if (deltaDuringPress < 20f)
			{
				targetY = curHero.transform.localRotation.eulerAngles.y - 180f;
				passedY = 0f;
			}
			deltaDuringPress = 0f;
		}
		this.isPressed = isPressed;
	}
	
	// Use this for initialization
	private void Awake()
	{
		runtime = this;
	}
	
	// Update is called once per frame
	private void Update()
	{
		if (curHero == null) return;
		
		var oldDir = Mathf.Sign(targetY - passedY);
		
		// dY is minus this frame's step, so the model turns opposite to passedY's motion; e.g.
		// passedY 0, targetY 180 and t 0.1 give dY -18.
		float dY = passedY - Mathf.Lerp(passedY, targetY, Time.deltaTime * speed);
		passedY -= dY;
		curHero.localRotation = Quaternion.Euler(
			0f,
			curHero.localRotation.eulerAngles.y + dY,
			0f
		);
		
		var newDir = Mathf.Sign(targetY - passedY);
		
		// A sign change means the last step passed the target.
		if (newDir != oldDir || Mathf.Approximately(targetY, passedY))
		{
			passedY = 0f;
			targetY = 0f;
		}
	}
	
	public void showModel(HeroName hero)
	{
	    modelArcher.gameObject.SetActive(hero == HeroName.Archer);
	    modelBarbarian.gameObject.SetActive(hero == HeroName.Barbarian);
	    modelKnight.gameObject.SetActive(hero == HeroName.Knight);
	    modelMage.gameObject.SetActive(hero == HeroName.Mage);
		
		if (hero == HeroName.Archer)
			curHero = modelArcher;
		else if (hero == HeroName.Barbarian)
			curHero = modelBarbarian;
		else if (hero == HeroName.Knight)
			curHero = modelKnight;
		else if (hero == HeroName.Mage)
			curHero = modelMage;
		else if (hero == HeroName.None)
			curHero = null;
		
		passedY = 0f;
		targetY = 180f;
		if (curHero != null)
			curHero.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
	}
	
	private void OnDestroy()
	{
		if (runtime == this)
			runtime = null;
	}
}
