/*
 * Gate trap that blocks or frees its grid cell for pathfinding and drives its open, close, repair
 * and destroy animations. Start sets the initial pose from isClosed, and Close and Open later
 * switch state, updating the grid node, the collider and the health bar. The MovingTurret on the
 * same object supplies health and a death event that opens the gate as broken. Start subscribes to
 * that event and OnDestroy unsubscribes.
 */
using UnityEngine;

using System;

public class Gate : BaseTrap
{
    [NonSerialized]
    public MovingTurret thisTurret;

    public bool isRecloseable = true;

    public bool isActiveOnLevel = true;

    /// <summary>
    /// Price grows with missing health: repairPrice 100 at healthPercent 0.25 gives 100 - 25 = 75,
    /// while full health gives 0 and is raised to the minimum of 1. It reads thisTurret, so it is
    /// valid only after Start.
    /// </summary>
    public int curRepairPrice
    {
        get
        {
            return Mathf.Max(1, repairPrice - Mathf.FloorToInt(repairPrice * thisTurret.healthPercent));
        }
    }

    float curHealth;
    string openAnimName;
    string closeAnimName;
    string destroyAnimName;
    string repairAnimName;
    bool wasClosed = false;
    bool isAfterDeath = false;

    protected override void  Start()
	{
        thisTurret = GetComponent<MovingTurret>();

        // Subscribes to deathEventPrimary; OnDestroy removes the handler again.
        this.GetComponent<MovingTurret>().deathEventPrimary += Death;

		// Clips are matched by substring in this order, so a clip whose name contains both "Open"
		// and "Close" is taken as the open clip.
		foreach (AnimationState cur in animation)
		{
			if(cur.clip.name.Contains("Open"))
			{
				openAnimName = cur.clip.name;
			}
			else if(cur.clip.name.Contains("Close"))
			{
				closeAnimName = cur.clip.name;
			}
            else if (cur.clip.name.Contains("Repair"))
            {
                repairAnimName = cur.clip.name;
            }
            else if (cur.clip.name.Contains("Destroy"))
            {
                destroyAnimName = cur.clip.name;
            }
		}

        if (isClosed)
        {
            isBroken = false;

            this.animation.Play(closeAnimName);
            // Setting time to the clip length, sampling and stopping snaps the model to the last
            // frame of the close clip without playing it.
            this.animation[closeAnimName].time= this.animation[closeAnimName].length;
            this.animation.Sample();

            this.animation.Stop();
            this.GateClosed();
            collider.enabled = true;

            // An inactive gate only makes its node unwalkable; an active one is added to
            // blockedNodes and flagged blocked, the same way Close does.
            if (isActiveOnLevel == false)
            {
                curCell.node.IsWalkable = false;
            }
            else
            {
                FillGrid.runtime.grid.blockedNodes.Add(curCell.node);
                curCell.node.IsBlocked = true;
            }
            SoundConstructor.runtime.SoundPlay("GateClose", false);  
            
        }
        else
        {
            isBroken = true;
            isClosed = false;
            
            this.animation.Play(destroyAnimName);
            // Same snap-to-last-frame trick as above, so a gate that starts open shows the
            // destroyed pose.
            this.animation[destroyAnimName].time= this.animation[destroyAnimName].length;
            this.animation.Sample();

            this.animation.Stop();
            this.GateOpened();

            collider.enabled = false;
        }
    }

    /// <summary>
    /// Handler for the turret's primary death event: the gate opens as broken.
    /// </summary>
    private void Death(MovingTurret turret, bool isSuicide)
    {
        isAfterDeath = true;
        Open(true);
    }

    public void Close()
    {
        if (isClosed == true)
        {
            Debug.LogWarning("Already Closed");
            return;
        }
        // wasClosed is set only by a successful Close, so a non-recloseable gate can be closed
        // once and is refused after that.
        if (wasClosed == true && isRecloseable == false)
        {
            Debug.LogWarning("Wall broken");
            return;
        }

        SoundConstructor.runtime.SoundPlay("GateClose",false);
        wasClosed = true;
        this.isClosed = true;
        FillGrid.runtime.grid.blockedNodes.Add(curCell.node);
        curCell.node.IsBlocked = true;
        // A broken gate shows the repair clip when closing, an intact one the close clip.
        if (this.isBroken == true)
        {
            this.animation.Play(repairAnimName);
        }
        else
        {
            this.animation.Play(closeAnimName);
        }
        this.isBroken = false;
        this.GetComponent<MovingTurret>().EventDeath(false);
        collider.enabled = true;
        GateClosed();
    }

    public void CloseAnimationPlay()
    {
    }

    /// <summary>
    /// Plays the open clip and raises a flag; Update then plays the close clip once it ends, giving
    /// a brief open-and-shut visual that leaves isClosed untouched.
    /// </summary>
    public void OpenAnimationPlay()
    {
        this.animation.Play(openAnimName);
        _fakeAnimOpenPlay = true;
    }

    bool _fakeAnimOpenPlay = false;
    protected override void  Update()
    {
        base.Update();
        if (_fakeAnimOpenPlay && !animation.isPlaying)
        {
            this.animation.Play(closeAnimName);
            _fakeAnimOpenPlay = false;
        }
    }

    public void GateClosed()
    {
        // Returns early when either runtime singleton is missing, so no health bar is touched
        // then.
        if (GameWindow.runtime == null || RuntimeGDK.runtime == null) return;

        thisTurret.healthbar.gameObject.SetActive(true);
        // The health bar object stays active, but its renderer is hidden while health is exactly
        // at maximum.
        if (thisTurret.health == thisTurret.maxHealth)
            thisTurret.healthbar.renderer.enabled = false;
    }

    public void GateOpened()
    {
        if (GameWindow.runtime == null || RuntimeGDK.runtime == null) return;

        if (isBroken)
            thisTurret.healthbar.gameObject.SetActive(false);
    }

    /// <summary>
    /// The isBroken parameter hides the field of the same name; it picks the sound and clip and is
    /// then stored into the field.
    /// </summary>
    public void Open(bool isBroken)
    {
        if (isClosed == false)
        {
            Debug.LogWarning("Already Opened");
            return;
        }

        // A broken gate plays "GateBroken" and a plain open plays "GateOpen".
        if(isBroken)
            SoundConstructor.runtime.SoundPlay("GateBroken",false);
        else
            SoundConstructor.runtime.SoundPlay("GateOpen", false);

        this.isClosed = false;
        // Removing the node from blockedNodes and clearing IsBlocked undoes what Close and Start
        // did, letting paths pass through the cell.
        FillGrid.runtime.grid.blockedNodes.Remove(curCell.node);
        curCell.node.IsBlocked = false;
        if (isBroken)
            this.animation.Play(destroyAnimName);
        else
            this.animation.Play(openAnimName);
        this.isBroken = isBroken;
        this.GetComponent<MovingTurret>().EventDeath(false);
        collider.enabled = false;
        GateOpened();
    }

    public override void Repair()
    {
        // Repairing during step 5 of the Level2 tutorial advances that tutorial.
        if (RuntimeGDK.runtime.tutorialType == TutorialTypes.Level2 && GameWindow.runtime.tutorialStep == 5)
            GameWindow.runtime.tutorial.Next();
        this.thisTurret.CureFull();
        SoundConstructor.runtime.SoundPlay("GateBuild", false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // A destroyed gate always releases its cell so the grid is not left blocked.
        if (curCell != null)
        {
            curCell.node.IsBlocked = false;
            FillGrid.runtime.grid.blockedNodes.Remove(curCell.node);
        }

        this.GetComponent<MovingTurret>().deathEventPrimary -= Death;
    }
}
