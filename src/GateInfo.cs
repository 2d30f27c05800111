using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class GateInfo
{
    public Vector2 nodeCoord;
    public bool isOpened;
    public float rotation;

    //0 - allways
    //1 - just in first lvl
    //2 - just in second lvl
    public bool[] isActiveOnLevel = new bool[3];

    public GateInfo()
    { 
    }

    /// <summary>
    /// copy from to new
    /// </summary>
    /// <param name="gateInfo"></param>
    public GateInfo(GateInfo gateInfo)
    {
        this.nodeCoord = gateInfo.nodeCoord;
        this.isOpened = gateInfo.isOpened;
        // The array reference is shared, not copied, so changing the flags on either object shows
        // on both.
        this.isActiveOnLevel = gateInfo.isActiveOnLevel;
        rotation = gateInfo.rotation;
    }
}
