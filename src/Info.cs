/*
 * Plain data holder pairing a health value with a damage value.
 */
using UnityEngine;



public class Info
{
    public int health, damage;
}
