/*
 * A wall trap whose cell is restored when its MovingTurret dies. Start hooks Death to the unit's
 * deathEvent. Death unblocks the grid node if the wall was closed and rebuilds the cell's platform
 * from platformType. OnDestroy always unblocks the node and unhooks Death.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseWall : BaseTrap {

    [NonSerialized]
    public MovingTurret thisTurret = null;

    float curHealth = 0;

	protected override void Start () {
		base.Start();
		
		thisTurret = this.GetComponent<MovingTurret>();
		this.GetComponent<MovingTurret>().deathEvent += Death;
	}

    void Death(MovingTurret turret, bool isSuicide) {
        if (isClosed) {
            FillGrid.runtime.grid.blockedNodes.Remove(curCell.node);
            curCell.node.IsBlocked = false;
        }
        curCell.trapType = curCell.platformType;
        FillGrid.runtime.CreatePlatform(curCell, CellController.runtime.GetPlatformMaterial(curCell.trapType));
    }

    /// <summary>
    /// Overridden as empty, so the base Update is never called for walls.
    /// </summary>
    protected override void Update() {
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        if (curCell != null) {
            curCell.node.IsBlocked = false;
            FillGrid.runtime.grid.blockedNodes.Remove(curCell.node);
        }
        this.GetComponent<MovingTurret>().deathEvent -= Death;
    }
}
