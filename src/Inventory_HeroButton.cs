/*
 * Drives one hero slot in the inventory. Setting the hero name picks its face icon and shows or
 * hides a dead overlay from the stored hero state, and setting the state shows exactly one of
 * three child objects. A click plays a sound and reports the button to the inventory window. A
 * purchase spawns a particle effect under the button, which Update removes once it stops playing
 * and OnEnable clears.
 */
using UnityEngine;

public class Inventory_HeroButton : MonoBehaviour
{
    #region Vars 
    //serialized
    public enum State
    {
        locked,
        unlocked,
        buyed,
    }

    private HeroName _heroName;
    public UISprite icon;
    public UISprite sprite_selection;

    public GameObject go_state_locked;
    public GameObject go_state_unlocked;
    public GameObject go_state_buyed;
    public HeroReanimate hero_dead;
    

    private bool _isSelected;
    private State _state;   //unserial

    #endregion
    #region Properties

    public HeroName heroName
    {
        get { return _heroName; }
        set
        {
            _heroName = value;

            HeroState state = RuntimeGDK.runtime.GetHeroState(_heroName);
            // Reading isDead can revive the hero as a side effect, so the overlay reflects the
            // timer at this moment.
            if (state != null && state.isDead)
                hero_dead.Activate(state);
            else
                hero_dead.Deactivate();

        // Heroes other than these four keep whatever icon was set before.
        if (_heroName == HeroName.Archer) 
		{
			icon.spriteName = "face_archer";
		}
		else 
		if (_heroName == HeroName.Barbarian) 
		{
			icon.spriteName = "face_barb";
		}
		else 
		if (_heroName == HeroName.Knight) 
		{
			icon.spriteName = "face_knight";
		}
		else 
		if (_heroName == HeroName.Mage) 
		{
			icon.spriteName = "face_fire_mage";
		}
        }
    }

    public bool isSelected
    {
        get { return _isSelected; }
    }
    
    public State state
    {
        get { return _state; }
        set
        {
            _state = value;
            // Each flag compares against the new value, so exactly one of the three objects is
            // active.
            go_state_locked.SetActive(_state == State.locked);
            go_state_unlocked.SetActive(_state == State.unlocked);
            go_state_buyed.SetActive(_state == State.buyed);
        }
    }
    #endregion


	
	GameObject instantiate;
	public void BuyEffect()
	{
		Debug.Log("BUY");
		// Only one effect exists at a time; a repeated purchase replaces the running one.
		if(instantiate!=null)
		{
			Destroy(instantiate);
		}
		instantiate = Instantiate(Resources.Load("Prefabs/Effects/sparksParticHeroBuy")) as GameObject;
		
		instantiate.transform.parent = this.transform;
		instantiate.transform.position =  new Vector3(0,0,-10);
		// renderQueue is set on the shared material, so it applies to every renderer using that
		// material.
		instantiate.renderer.sharedMaterial.renderQueue = 3002;
		instantiate.transform.localPosition =  new Vector3(0,0,0);
		instantiate.transform.localScale =  new Vector3(1,1,1);
	}
	#region Base

	
    public virtual void Awake()
    {
        _isSelected = false;
    }
	
	void OnEnable()
	{
		if(instantiate!=null)
		{ 
			Destroy(instantiate);
		}
	}
	
	void Update()
	{
		// Removes the effect once its particle system has finished playing.
		if(instantiate!=null&&!instantiate.particleSystem.isPlaying)
		{
			Destroy(instantiate);
		}
	}
    #endregion
    public void setSelected(bool isSelected)
    {
        _isSelected = isSelected;
        sprite_selection.gameObject.SetActive(isSelected);
    }
	
	public void OnClick() 
	{
        SoundConstructor.runtime.SoundPlay("FlagButton", false);
		WindowInventory.runtime.btnHeroClicked(this);

	}
}
