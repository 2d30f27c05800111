/*
 * A potion button in the game that the player drags onto a hero to use. Pressing claims a static
 * slot, so only one button handles the touch at a time. Dragging moves an icon that shows once it
 * leaves the panel's visible area. Holding without dragging for 0.7 s shows the potion's localized
 * description. Releasing over a MovingTurret on the Hero layer applies the potion's buff, removes
 * the potion from the bought items, and updates the count or refreshes the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BtnIngamePotion : MonoBehaviour {
    /// <summary>
    /// Shared by all buttons. It holds the button that took the current press and is cleared on
    /// release, so other buttons ignore presses and drags in the meantime.
    /// </summary>
    public static BtnIngamePotion currentButton = null;

    public UISprite sprite;
    public UISprite sprite_ico;
    public GameObject prefab_effectStart;
    public UILabel potionCount;

    bool isPressed = false;

    /// <summary>
    /// Screen point of the latest drag, reset to zero on release. A release uses it to find the
    /// hero, so a press with no drag tests the zero point.
    /// </summary>
    Vector2 touchPos = Vector2.zero;
    UIPanel panel;
    Vector4 panel_StartPress_ClipRange;    

    Item _potion;

    /// <summary>
    /// Seconds left before a held press shows the description. It is reset to 0.7 whenever the
    /// description is shown or hidden.
    /// </summary>
    float ShowSountDown = 0.7f;

    bool isShow = false;

    public Item potion
    {
        get { return _potion; }
        set
        {
            _potion = value;
            
            this.sprite.spriteName = "Item_" + _potion.id;
            this.sprite_ico.spriteName = "Item_" + _potion.id;
        }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        isPressed = false;
        currentButton = null; 
        touchPos = Vector2.zero;

        // The UIPanel two levels up is the clip area the drag icon is tested against.
        panel = this.transform.parent.parent.GetComponent<UIPanel>();
        sprite_ico.gameObject.SetActive(false);
    }

    void Update()
    {
        // The countdown runs only while pressed and not yet shown. isShow clears when the
        // description appears, so it appears once per press.
        if (!isPressed || !isShow)
            return;

        ShowSountDown -= Time.deltaTime;

        if (ShowSountDown <= 0)
        {
            isShow = false;
            ShowSountDown = 0.7f;

            IngamePotionsPanel.runtime.potionInfo.transform.parent.gameObject.SetActive(true);
            IngamePotionsPanel.runtime.potionInfo.key = string.Format("item_desc_{0}", _potion.id);
            IngamePotionsPanel.runtime.potionInfo.Localize();
        }
    }

    void potionsInfoDeactivate()
    {
        isShow = false;
        ShowSountDown = 0.7f;
        IngamePotionsPanel.runtime.potionInfo.transform.parent.gameObject.SetActive(false);
    }

    void OnDrag(Vector2 delta)
    {
        if (currentButton != this)
            return;

        // Reads the first touch directly instead of using the delta.
        touchPos = Input.touches[0].position;
        sprite_ico.transform.position = UICamera.current.camera.ScreenToWorldPoint(touchPos);
        // The icon is visible only while its position lies outside the panel's visible area.
        sprite_ico.gameObject.SetActive(!panel.IsVisible(sprite_ico.transform.position));

        // Any drag cancels the pending or shown description.
        potionsInfoDeactivate();
    }

    void OnPress(bool pressed)
    {
        // On the first level's tutorial, step 11 ignores presses.
        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level1)
        {
			if (GameWindow.runtime.tutorialStep == 11)
			{
				return;
			}
        }

        if (currentButton != null && currentButton != this)
            return;

        // A release after a press checks the object under the last drag point. Only a MovingTurret
        // on the Hero layer receives the potion.
        if (isPressed && !pressed)
        {
			ITouchableObject[] objectsUnderTouch = SingleTouchController.getObjectUnderTouchByLayer(touchPos, LayerMask.NameToLayer("Hero"));
			if (objectsUnderTouch != null && objectsUnderTouch.Length > 0)
			{
				if (objectsUnderTouch [0] != null) 
				{
                    MovingTurret hero = (objectsUnderTouch [0] as TouchableObject).gameObject.GetComponent<MovingTurret>();
					if(hero != null)
					{
						fire(hero, touchPos);	
					}
				}
			}
        }

        isPressed = pressed;

        // Claiming the press reparents the icon to the game window so it can follow the finger
        // outside the button.
        if (isPressed && currentButton == null)
        {
            currentButton = this;
            sprite_ico.transform.parent = GameWindow.runtime.transform;
        }

        // On release the icon goes back under this button, hidden and at its origin.
        if (!isPressed && currentButton == this)
        {
            currentButton = null;
            touchPos = Vector2.zero;
            sprite_ico.gameObject.SetActive(false);
            sprite_ico.transform.parent = this.transform;
            sprite_ico.transform.localPosition = Vector3.zero;
        }

        // A new press starts the hold countdown, and a release hides the description.
        isShow = isPressed;

        if (!isPressed)
        {
            potionsInfoDeactivate();
        }
    }

    void fire(MovingTurret hero, Vector2 touchPos)
    {
        // Each handled type plays the same sound, sets RuntimeGDK.IsPotionsFired and applies its
        // buff. Damage also advances the first-level tutorial when it is at step 12.
        if (potion.potionParams.type == PotionModifyers.PotionType.AtkSpeed)
        {
			SoundConstructor.runtime.SoundPlay("banka", false);

            RuntimeGDK.IsPotionsFired = true;
            useAtkSpeed(hero);
        }
        else if (potion.potionParams.type == PotionModifyers.PotionType.Damage)
        {
			SoundConstructor.runtime.SoundPlay("banka", false);

            useDamage(hero);
            RuntimeGDK.IsPotionsFired = true;

			if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level1)
			{
				if (GameWindow.runtime.tutorialStep == 12)
				{
					GameWindow.runtime.tutorial.Next();
				}
			}
        }
        else if (potion.potionParams.type == PotionModifyers.PotionType.Invulnerable)
        {
			SoundConstructor.runtime.SoundPlay("banka", false);

            useInvulnerable(hero);
            RuntimeGDK.IsPotionsFired = true;
        }
        else if (potion.potionParams.type == PotionModifyers.PotionType.Life)
        {
			SoundConstructor.runtime.SoundPlay("banka", false);

            useLife(hero);
            RuntimeGDK.IsPotionsFired = true;
        }
        else if (potion.potionParams.type == PotionModifyers.PotionType.MovingSpeed)
        {
			SoundConstructor.runtime.SoundPlay("banka", false);

            useMovingSpeed(hero);
            RuntimeGDK.IsPotionsFired = true;
        }

        // After use, the remaining bought potions of the same type and size are counted. For
        // example, three before use leaves "2" on the label. Zero makes the panel refresh.
        ItemsKeeper.runtime.buyedItems.Remove(_potion.id);
        int counts = (from a in ItemsKeeper.runtime.buyedItems where (ItemsKeeper.runtime.GetItemByID(a).type == ItemType.Potion) && (ItemsKeeper.runtime.GetItemByID(a).potionParams.type == _potion.potionParams.type) && (ItemsKeeper.runtime.GetItemByID(a).potionParams.size == _potion.potionParams.size) select a).Count();

        if (counts == 0)
        {
            if (IngamePotionsPanel.runtime != null)
            {
                IngamePotionsPanel.runtime.Refresh();
            }
        }
        else
        {
            potionCount.text = counts.ToString();
        }
    }

    void useAtkSpeed(MovingTurret hero)
    {
        // An existing buff keeps its own power and duration, so a repeated potion only restarts
        // its timer. The damage, invulnerable and speed handlers below follow the same pattern.
        AttackSpeedBuff buff = hero.GetComponent<AttackSpeedBuff>();
        if (buff == null)
        {
            buff = hero.gameObject.AddComponent<AttackSpeedBuff>();
            buff.atkSpeedIncPercent = _potion.potionParams.power;
            buff.duration = _potion.potionParams.duration;
        }

        buff.ResetDelay();
    }

    void useDamage(MovingTurret hero)
    {
        DamageIncreaseBuff buff = hero.GetComponent<DamageIncreaseBuff>();
        if (buff == null)
        {
            buff = hero.gameObject.AddComponent<DamageIncreaseBuff>();
            buff.damageIncAbs = _potion.potionParams.power;
            buff.duration = _potion.potionParams.duration;
        }

        buff.ResetDelay();
    }

    void useInvulnerable(MovingTurret hero)
    {
        InvulnerableBuff buff = hero.GetComponent<InvulnerableBuff>();
        if (buff == null)
        {
            buff = hero.gameObject.AddComponent<InvulnerableBuff>();
            buff.duration = _potion.potionParams.duration;
        }

        buff.ResetDelay();
    }

    void useLife(MovingTurret hero)
    {
        // A new buff is reset, an existing one is shown again, and in both cases it is reset once
        // more before the hero is healed by the potion's power.
        HealthBuff buff = hero.GetComponent<HealthBuff>();
        if (buff == null)
        {
            buff = hero.gameObject.AddComponent<HealthBuff>();
            buff.ResetDelay();
        }
        else 
        {
            buff.Show();
        }

        buff.ResetDelay();
        hero.Heal(_potion.potionParams.power);   
    }

    void useMovingSpeed(MovingTurret hero)
    {
        SpeedBuff buff = hero.GetComponent<SpeedBuff>();
        if (buff == null)
        {
            buff = hero.gameObject.AddComponent<SpeedBuff>();
            buff.speedUpPercent = _potion.potionParams.power;
            buff.duration = _potion.potionParams.duration;
        }

        buff.ResetDelay();
    }
}
