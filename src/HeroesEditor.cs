/*
 * Lists hero or enemy names from GlobalDataKeeper in a grid and edits the chosen entry's stats.
 * Clicking a row looks up its name, copies the HeroStats into labels and loads the matching prefab
 * to read its HealingAura. Saving parses the labels back into that HeroStats, calls
 * GlobalDataKeeper.saveParams and writes the aura rate onto the loaded prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroesEditor : BaseWindow {
	#region public variables
	/// <summary>
	/// Makes Enable fill the grid only on the first call; later calls keep whichever list was last
	/// shown.
	/// </summary>
	bool isInited;
	
	public Transform grid;
	public Transform itemPrefab;

	public Transform heroInfo;

	public HeroStats curHeroStats;
	public UILabel health;
	public UILabel armor;
	public UILabel damage;
	public UILabel attackDelay;
	public UILabel speed;
	public UILabel healingAura;
    public UICheckbox isCanFly;
	
	public GameObject healingAura_GO;
	public GameObject heroPrefab;
	#endregion

	#region standart methods
	protected override void Start() {
		base.Start();
		heroInfo.gameObject.SetActive(false);
	}

	public void Enable() {
		if (isInited)
			return;
		FillGridHeroes();

		isInited = true;
		heroInfo.gameObject.SetActive(false);
	}
	
	
	private void FillGridHeroes() {
		ClearGrid();

		foreach (KeyValuePair<string, HeroStats> it_stats in GlobalDataKeeper.heroes) {
			AddItems(it_stats);
		}
        grid.GetComponent<UIGrid>().repositionNow = true;
	}

    private void FillGridEnemies() {
        ClearGrid();

        foreach (KeyValuePair<string, HeroStats> it_stats in GlobalDataKeeper.enemies) {
            AddItems(it_stats);
        }
        grid.GetComponent<UIGrid>().repositionNow = true;
    }

	private void ClearGrid() {
		int count = grid.childCount;
		// Walks children from the last index down, because destroying a child immediately shrinks
		// childCount and shifts the children after it.
		for (int i = count - 1; i >= 0; i--) {
			DestroyImmediate(grid.GetChild(i).gameObject);
		}
	}

	private void AddItems(KeyValuePair<string, HeroStats> it_stats) {
		Transform item = Instantiate(itemPrefab) as Transform;
		item.parent = grid;
		item.localScale = Vector3.one;
		item.localPosition = Vector3.zero;
		// The row's label text is the dictionary key that btnHeroClick reads back to find the
		// stats.
		item.GetComponentInChildren<UILabel>().text = it_stats.Key;
	}
	#endregion
	#region response methods
	private void btnHeroesClick(BaseButton btn) {
		FillGridHeroes();
		// Re-running Start hides the info panel, since the stats shown there may belong to the
		// other list.
		Start();
	}

	private void btnEnemiesClick(BaseButton btn) {
		FillGridEnemies();
		Start();
	}

	private void btnHeroClick(BaseButton btn) {
		if (!heroInfo.gameObject.activeSelf) {
			heroInfo.gameObject.SetActive(true);
		}
        // Names are looked up in heroes first and then in enemies; InitHeroInfo uses the same
        // order to pick the prefab folder.
        if (GlobalDataKeeper.heroes.ContainsKey(btn.GetComponentInChildren<UILabel>().text)) {
            InitHeroInfo(GlobalDataKeeper.heroes[btn.GetComponentInChildren<UILabel>().text]);
        }
        else {
            InitHeroInfo(GlobalDataKeeper.enemies[btn.GetComponentInChildren<UILabel>().text]);
        }
		
	}

	private void InitHeroInfo(HeroStats stats) {
		// curHeroStats is the object that btnSaveClick writes the parsed labels into.
		curHeroStats = stats;
		health.text = stats.health.ToString ();
		armor.text = stats.armor.ToString ();
		damage.text = stats.baseDamage.ToString ();
		attackDelay.text = stats.attackDelay.ToString ();
		speed.text = stats.movingSpeed.ToString ();
        isCanFly.isChecked = stats.isCanFly;

        if (GlobalDataKeeper.heroes.ContainsKey(stats.heroName))
        {
            heroPrefab = Resources.Load("Prefabs/Heroes/" + stats.heroName) as GameObject;
        }
        else
        {
            heroPrefab = Resources.Load("Prefabs/Enemies/" + stats.heroName) as GameObject;
        }

        if (heroPrefab != null) {
            if (heroPrefab.transform.FindChild("HealingAura") != null) {
                healingAura.text = heroPrefab.transform.FindChild("HealingAura").GetComponent<HealingAura>().healthPerSecond.ToString("F2");
                healingAura_GO.SetActive(true);
            }
            else {
                // -1 marks a prefab with no aura, and hiding healingAura_GO stops btnSaveClick
                // from writing an aura rate to it.
                healingAura.text = "-1";
                healingAura_GO.SetActive(false);
            }
        }
	}

	private void btnSaveClick(BaseButton btn) {
		curHeroStats.health = int.Parse(health.text);
		curHeroStats.armor = float.Parse(armor.text);
		curHeroStats.baseDamage = float.Parse(damage.text);
		curHeroStats.attackDelay = float.Parse(attackDelay.text);
		curHeroStats.movingSpeed = float.Parse(speed.text);
        curHeroStats.isCanFly = isCanFly.isChecked;

		GlobalDataKeeper.saveParams();

		if (heroPrefab != null) {
			if (healingAura_GO.activeSelf) {
				// The aura rate is written onto the prefab that InitHeroInfo loaded, found again
				// through its HealingAura child.
				heroPrefab.transform.FindChild("HealingAura").GetComponent<HealingAura>().healthPerSecond = float.Parse(healingAura.text);
			}
		}
	}

	private void btnBackClick(BaseButton btn) {
		// Back shows mainEditor and hides this window; isInited stays set, so the grid is not
		// refilled next time.
		EditorController.runtime.mainEditor.SetActive(true);
		this.gameObject.SetActive(false);
	}

	#endregion
}
