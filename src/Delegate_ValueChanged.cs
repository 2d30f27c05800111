/*
 * Callback signature that receives a changed value of any type T.
 */
using UnityEngine;

public delegate void Delegate_ValueChanged<T>(T newValue);
