using UnityEngine;

/// <summary>
/// Scrolls an NGUI panel so that a chosen group point sits at the top.
/// </summary>
[RequireComponent(typeof(UIDraggablePanel))]
public class ScrollToListItem : MonoBehaviour {
	
	public Transform[] GroupPoints;
	
	private UIPanel _panel;
	
	private float _objPosition;
	private float _objScroll;
	
	/// <summary>
	/// Scroll to group item.
	/// Позиционирует ScrollView к заданной вьюшке
	/// </summary>
	/// <param name='itemIndex'>
	/// Item index.
	/// Index вьюшки из GroupPoints
	/// </param>
	public void ScrollToGroupItem(int itemIndex){
		
		Debug.Log("!!!!!!!!!!!!Index"+itemIndex);
		
		// Init is done lazily, so this method can be called before Awake, for example from another
		// object.
		if (_panel == null)
		{
			// на всякий вручную вызываем - хз, почему иногда из чужого класса не дергается Awake
			Init();
		}
		
		// An out-of-range index is ignored silently; negative values are not checked.
		if (itemIndex >= GroupPoints.Length)
		{
			// error
			return;
		}
		
		ScrollToIndex(itemIndex);
		
	}
	
	


#region private functions
	
	
	/// <summary>
	/// Moves the clip area by the point's y offset and the panel's transform by the opposite
	/// amount, so the content stays on screen.
	/// </summary>
	private void ScrollToIndex(int index){
		
		float rightPosition = GroupPoints[index].localPosition.y;
		
		Debug.Log(_objScroll+" "+rightPosition+"!!!!!!!!!!!!position "+(_objScroll + rightPosition));
		_panel.clipRange = new Vector4(_panel.clipRange.x, _objScroll + rightPosition ,_panel.clipRange.z, _panel.clipRange.w);
		
		Debug.Log(_objPosition+" "+rightPosition+"!!!!!!!!!!!!position "+(_objPosition - rightPosition));
		this.gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x, _objPosition - rightPosition, this.gameObject.transform.localPosition.z);
		
		_panel.Refresh();
		
	}
	
#endregion


#region MonoBehaviour Functions
	
	void Awake(){
		
	}
	
	/// <summary>
	/// Records the starting offsets once; later scrolls are absolute from these, not cumulative.
	/// </summary>
	void Init(){
		_panel = this.gameObject.GetComponent<UIPanel>();
		Debug.Log("!!!!!!!!!!!!_panel "+_panel);
		
		_objPosition = this.gameObject.transform.localPosition.y;
		_objScroll = _panel.clipRange.y;
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}
	
#endregion
}
