/*
 * Runs the in-game potion bar. It collects the player's bought potions and keeps one entry per
 * size and type, with larger sizes first. It shows them a page at a time across BtnIngamePotions,
 * with each button's owned count. The right arrow pages through the list, the left button pauses
 * the game and opens potion buying, and the anchors are rearranged for one, two or three visible
 * buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IngamePotionsPanel : MonoBehaviour
{
	public static IngamePotionsPanel runtime;
	public BtnIngamePotion[] BtnIngamePotions;
	public GameObject RBtn;
	public UIAnchor LBtn;
	public GameObject grid;
	public int elementsCount;
	public UILocalize potionInfo;
	private Vector3 startPos;
	private TweenPosition tweenPos;
	private int LineIndex;
	private int LineGroups;
	public int count;
	void Awake(){
		runtime = this;
		potionInfo.transform.parent.gameObject.SetActive(false);
	}

	void Start() {

		initPotionsButtons();
	}
	
	public void Refresh()
	{
		initPotionsButtons();
	}
	private void initPotionsButtons(){
		
		List<Item> buyedItems = new List<Item>();
		
		buyedItems.AddRange (ItemsKeeper.runtime.buyedItems.Select (id => ItemsKeeper.runtime.GetItemByID(id)));
		// Only potions stay; sorting by size descending puts bigger ones first, and LINQ ordering
		// keeps the purchase order among equal sizes.
		buyedItems.RemoveAll (a => !(a.type == ItemType.Potion));
		buyedItems = buyedItems.OrderByDescending(a => a.potionParams.size).ToList();
		List<Item> buyedViewPotions = new List<Item>();
		List<string> visited = new List<string>() ;
		for (int i = 0; i < buyedItems.Count; i++) {
			Item a = buyedItems[i];
			// Size and type form one string key, so repeated purchases of the same potion collapse
			// into the first entry.
			string currentIdentifier = a.potionParams.size.ToString() + a.potionParams.type.ToString() ;
			if(visited.Contains(currentIdentifier))
				continue;

			buyedViewPotions.Add(a);
			visited.Add(currentIdentifier);
		}
		LBtn.side = buyedViewPotions.Count==0?UIAnchor.Side.Right : UIAnchor.Side.Left;
		grid.SetActive (buyedViewPotions.Count != 0);
		RBtn.SetActive (buyedViewPotions.Count > 3);
		// Ceiling division: 7 potions on 3 buttons give 3 pages, while 6 give 2.
		LineGroups = buyedViewPotions.Count % BtnIngamePotions.Length == 0 ? buyedViewPotions.Count / BtnIngamePotions.Length : buyedViewPotions.Count / BtnIngamePotions.Length + 1;
		// Returns to the first page when the list has shrunk below the current page.
		if (LineIndex >= LineGroups)
			LineIndex = 0;
		for (int j = 0; j < BtnIngamePotions.Length; j++) {
			// Example: page 1 with 3 buttons maps button 2 to entry 5.
			int itemIndex = LineIndex * BtnIngamePotions.Length + j;
			if (itemIndex >= buyedViewPotions.Count) {
				BtnIngamePotions [j].gameObject.SetActive(false);
			} else {			
				BtnIngamePotions [j].gameObject.SetActive(true);
				BtnIngamePotions [j].gameObject.GetComponent<BtnIngamePotion> ().potion = buyedViewPotions [itemIndex];
				
				BtnIngamePotions [j].gameObject.GetComponentInChildren<UILabel> ().effectStyle = UILabel.Effect.Outline;
				BtnIngamePotions [j].gameObject.GetComponentInChildren<UILabel> ().effectColor = Color.black;
				BtnIngamePotions [j].gameObject.GetComponentInChildren<UILabel> ().effectDistance = Vector3.one;
				
				// Counts every owned ID of this potion's type and size, so three identical potions
				// show 3.
				BtnIngamePotions [j].gameObject.GetComponentInChildren<UILabel> ().text =
					ItemsKeeper.runtime.buyedItems.Count (a =>ItemsKeeper.runtime.GetItemByID(a).type == ItemType.Potion&& ItemsKeeper.runtime.GetItemByID(a).potionParams.type ==buyedViewPotions [itemIndex].potionParams.type&&(ItemsKeeper.runtime.GetItemByID(a).potionParams.size == buyedViewPotions [itemIndex].potionParams.size)).ToString ();
				
			}
		}
		
		// Index 2 is read when the first two buttons are active, so the array needs three entries
		// in that case.
		if (!BtnIngamePotions [0].gameObject.activeSelf) {
			LBtn.enabled = false;
			LBtn.transform.localPosition = new Vector3(-48.6f,67f,0f);
		}
		else
			
		if (BtnIngamePotions[0].gameObject.activeSelf&& !BtnIngamePotions[1].gameObject.activeSelf) {			
			BtnIngamePotions [0].gameObject.GetComponent<UIAnchor>().side = UIAnchor.Side.Right;
			LBtn.side = buyedViewPotions.Count<3?UIAnchor.Side.Right:UIAnchor.Side.Left;
			LBtn.enabled = true;
		}
		else
		if (BtnIngamePotions[1].gameObject.activeSelf&& !BtnIngamePotions[2].gameObject.activeSelf) {			
			BtnIngamePotions [0].gameObject.GetComponent<UIAnchor>().side = UIAnchor.Side.Center;
			BtnIngamePotions [1].gameObject.GetComponent<UIAnchor>().side = UIAnchor.Side.Right;
			LBtn.side = UIAnchor.Side.Center;
			LBtn.enabled = true;
		}
		else
		{
			
			BtnIngamePotions [0].gameObject.GetComponent<UIAnchor>().side = UIAnchor.Side.Left;
			BtnIngamePotions [1].gameObject.GetComponent<UIAnchor>().side = UIAnchor.Side.Center;
			BtnIngamePotions [2].gameObject.GetComponent<UIAnchor>().side = UIAnchor.Side.Right;
			LBtn.enabled = true;
		}
	}
	
	
	public void btnRightClick(){
		LineIndex++;
		if (LineIndex >= LineGroups)
						LineIndex = 0;
		
		initPotionsButtons ();
	}
	
	public void btnLeftClick(){
		// A zero time scale pauses the game; buffs also skip PerUpdateAction while it is zero.
		Time.timeScale = 0;
		GameWindow.runtime.BuyPotions();
	}



	private void OnDestroy(){
		// Cleared only if no newer panel has replaced the static reference.
		if (runtime == this) 
			runtime = null;
	}

}
