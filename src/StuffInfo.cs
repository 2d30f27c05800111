/*
 * Data classes for traps and enemies, both sharing StuffInfo's name and description, plus a
 * component that holds a list of each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewStuffContainer : MonoBehaviour
{
    public List<TrapInfo> trapsInfo;
    public List<EnemyInfo> mobsInfo;
}

[Serializable]
public class TrapInfo:StuffInfo
{
    public Traps trapType;
    public TrapsSpecific trapSpecific;
}

[Serializable]
public class EnemyInfo: StuffInfo
{
    public Enemies enemyType;
}

[Serializable]
public class StuffInfo
{
    public string name;
    public string description;
}
