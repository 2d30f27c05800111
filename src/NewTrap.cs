/*
 * A NewStuff popup for traps that shows ground and air icons for a TrapsSpecific value.
 */
using UnityEngine;

public class NewTrap : NewStuff
{
	public UILabel dmg_lbl;
	public UILabel type_lbl;
	
	public GameObject RoundIcon;
	public GameObject AirIcon;
	
	private string _name;
	public string UpdateStep {
		get { return _name; }
		// Setting this stores the current label text plus the given suffix. Update copies the
		// stored text into the label whenever the two lengths differ.
		set { _name = name_lbl.text + value; }

	}

	void Start()
	{

	}

	protected override void Update()
	{
		base.Update();
		if (name_lbl.text.Length == _name.Length) return;
		name_lbl.text = _name;

	}

	void OnEnable()
	{
		name_lbl.text += UpdateStep;
	}

	public void SetAttackTypeView(TrapsSpecific type)
	{
		switch (type) {
		case TrapsSpecific.Ground: 
			AirIcon.SetActive(false);
			RoundIcon.SetActive(true);
			break;
		case TrapsSpecific.Air: 
			RoundIcon.SetActive(false);
			AirIcon.SetActive(true);
			break;
		case TrapsSpecific.All: 
			RoundIcon.SetActive(true);
			AirIcon.SetActive(true);
			break;
		}
	}
}
