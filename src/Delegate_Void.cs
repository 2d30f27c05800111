/*
 * Callback signature with no arguments and no return value.
 */
using UnityEngine;

public delegate void Delegate_Void();
