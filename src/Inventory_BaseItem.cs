/*
 * Base for an item slot that tells a tap from a drag. OnPress remembers where the touch began. On
 * a release within 100 pixels it raycasts, and if the hit collider is a direct child of this slot
 * it reports a click to WindowInventory; a longer release by the dragging slot calls the
 * subclass's drop instead. The static currentItem lets only one slot drag at a time. OnDrag builds
 * a floating copy of the icon and shows it once the touch has moved more than 40 pixels.
 * Subclasses decide draggability, drop targets and icon display.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// This base class manages item instance logic and visualisation (and touches/dragging behaviour).
/// </summary>
public abstract class Inventory_BaseItem : MonoBehaviour
{
	#region Static members
	/// <summary>
	/// Slot that claimed the current press; null between presses, and reset by any slot's Start.
	/// </summary>
	public static Inventory_BaseItem currentItem = null;
	#endregion
	
	#region Serialized properties
	public UISprite icon;
	public UISprite sprite_selection;
	#endregion
	
	#region Public members
	private Item _itemInfo = null;
	public Item itemInfo
	{
		get { return _itemInfo; }
		set
		{
			_itemInfo = value;
			icon.gameObject.SetActive(_itemInfo != null);
			handleItemInfoChanged();
		}
	}
	private bool _isSelected = false;
	public bool isSelected
	{
		get { return _isSelected; }
	}
	#endregion
	
	#region Public methods
	public virtual void setSelected(bool isSelected)
	{
		_isSelected = isSelected;
		sprite_selection.gameObject.SetActive(isSelected);
	}
	
	public void OnClick()
	{
		// Press and release at one position give a distance of 0, so this takes the click path.
		OnPress(true);
		OnPress(false);
	}
	
	public void OnPress(bool isPressed)
	{
		# region Select/Click item report
		if (this.isPressed && !isPressed)
		{
			var dist = Vector2.Distance(UICamera.currentTouch.pos, beginTouchPos);
			
			if (dist < 100f)
			{
				RaycastHit hit = new RaycastHit();
				if (UICamera.Raycast(UICamera.currentTouch.pos, out hit))
				{
					if (hit.transform.parent == transform && WindowInventory.runtime != null)
						WindowInventory.runtime.handleItemClicked(this);
				}
			}
			else
			{
				// Drag stops
				if (currentItem == this)
					drop(UICamera.currentTouch.pos);
			}
		}
		else if (!(this.isPressed) && isPressed)
		{
			beginTouchPos = UICamera.currentTouch.pos;
		}
		#endregion
		
		
		// Updated only after the checks above, which compare the old value with the new one.
		this.isPressed = isPressed;
		
		
		// The drag icon is destroyed on every release, and OnDrag makes a new one next time.
		if (!isPressed && sprite_DragIco != null)
		{
			Destroy(sprite_DragIco.gameObject);
		}
		
		
		if (isPressed && currentItem == null && isDragAvailable())
		{
			currentItem = this;
		}
		if (!isPressed && currentItem == this)
		{
			currentItem = null;
			touchPos = Vector2.zero;
			
			// Restores the scrolling that OnDrag turned off when the drag started.
			if (dragPanelContents != null)
				dragPanelContents.enabled = true;
		}
	}
	#endregion
	
	#region Private and protected members
	protected virtual void Awake()
	{
		//set defaults:
		_isSelected = false;
		isPressed = false;
	}
	protected virtual void Start()
	{
		//remove any UIPanel that creates during item instance template duplicate
		if (GetComponent<UIPanel>() != null)
			Destroy(GetComponent<UIPanel>());
		
		currentItem = null;
		touchPos = Vector2.zero;
		
		//try to get drag contents comp from hierarchy:
		dragPanelContents = GetComponentInChildren<UIDragPanelContents>();
	}
	protected void OnDrag(Vector2 delta)
	{
		if (currentItem != this) return;
		
		// The drag position is read from UICamera's current touch, which a mouse drag also sets.
		touchPos = UICamera.currentTouch.pos;
		
		//create the drag icon on first drag
		if (sprite_DragIco == null)
		{
			var go = new GameObject("dragIco_" + itemInfo.id);
			go.transform.parent = icon.transform.parent;
			go.transform.localScale = icon.transform.localScale;
			// Scale is copied while under the icon's parent; reparenting keeps the world
			// transform, so the copy keeps the icon's on-screen size.
			go.transform.parent = WindowInventory.runtime.transform;
			sprite_DragIco = go.AddComponent<UISprite>();
			sprite_DragIco.atlas = icon.atlas;
			sprite_DragIco.spriteName = icon.spriteName;
			go.AddComponent<UIPanel>();
			go.SetActive(false);
		}
		
		//launch dragging:
		if (!sprite_DragIco.gameObject.activeSelf && Vector2.Distance(beginTouchPos, touchPos) > 40f)
		{
			sprite_DragIco.gameObject.SetActive(true);
			WindowInventory.runtime.handleItemClicked(this);
			
			if (dragPanelContents != null)
				dragPanelContents.enabled = false;
		}
		
		// Proceed drag
		if (sprite_DragIco.gameObject.activeSelf)
		{
			sprite_DragIco.transform.position = UICamera.current.camera.ScreenToWorldPoint(touchPos);
			// Offset by -60, +65 from the touch in the window's local space, with z set to -20.
			sprite_DragIco.transform.localPosition = new Vector3(sprite_DragIco.transform.localPosition.x - 60f, sprite_DragIco.transform.localPosition.y + 65f, -20f);
		}
	}
	#region Abstract items:
	protected abstract bool isDragAvailable();
	protected abstract void drop(Vector2 touchPos);
	protected abstract void handleItemInfoChanged();
	#endregion
	
	private bool isPressed = false;
	
	protected Vector2 beginTouchPos = Vector2.zero;
	protected Vector2 touchPos = Vector2.zero;
	
	protected UISprite sprite_DragIco = null;
	
	private UIDragPanelContents dragPanelContents = null;
	#endregion // Private and protected members
}
