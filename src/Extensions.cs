/*
 * Extension methods for Unity transforms, game objects and labels, and for arrays and lists:
 * finding components on one object or on its direct children, spawning and clearing children,
 * walking the hierarchy up to the root or down by name, removing an array element, and reordering
 * or picking from lists. The methods share no state with each other. Shuffle makes a fresh
 * System.Random on each call, while randomElement uses UnityEngine.Random.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;



public static class Extensions
{
	
	/// <summary>
	/// Returns the first component on this object that is or implements T, in GetComponents order,
	/// or null if there is none. This allows lookup by interface, which the overloads constrained
	/// to Component can't do.
	/// </summary>
	public static T getInterfaceComponent<T>(this Transform transform) where T:class
	{
		Component[] components = transform.GetComponents(typeof(Component));
		foreach (var a in components) {
			if (a is T) {	
				return a as T;
			}
		}
		return null;	
	}
	
	/// <summary>
	/// Clones item, parents the clone under grid, then resets its local scale to one and its local
	/// position to zero, so the clone sits at the parent's origin wherever item was.
	/// </summary>
	public static Transform AddChild(this Transform grid, Transform item)  
	{
		Transform thisTransform = UnityEngine.Object.Instantiate(item) as Transform;
		
		thisTransform.parent = grid;
		thisTransform.localScale = Vector3.one;
		thisTransform.localPosition = Vector3.zero;
		return thisTransform;
	}  
	
	public static void RemoveChildren(this Transform transform)
	{
		int children = transform.childCount;
		// Runs from the last child down because DestroyImmediate detaches each child at once and
		// childCount shrinks; counting upward would skip every other child.
		for (int i = children - 1; i >= 0; i--)
		{
			UnityEngine.Object.DestroyImmediate(transform.GetChild(i).gameObject);
		}
	}
	
	/// <summary>
	/// Checks only direct children, not the transform itself or grandchildren, and returns the
	/// first child that has a T.
	/// </summary>
	public static T getComponentInChildrenNonRecursive<T>(this Transform transform) where T:Component
	{
		foreach (Transform child in transform)
		{
			T cur = child.GetComponent<T>();
			
			if (cur != null) {
				return cur;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Builds a new array one element shorter and leaves the source as it is. For [a,b,c,d] and
	/// index 1, the first copy takes a and the second takes c,d, giving [a,c,d]. An empty source
	/// fails at new T[-1].
	/// </summary>
	public static T[] RemoveAt<T>(this T[] source, int index)
	{
		T[] dest = new T[source.Length - 1];
		if (index > 0)
			Array.Copy(source, 0, dest, 0, index);
		
		if (index < source.Length - 1)
			Array.Copy(source, index + 1, dest, index, source.Length - index - 1);

		return dest;
	}

	/// <summary>
	/// Exchanges the two entries in place and returns the same list, so calls can be chained.
	/// </summary>
	public static IList<T> Swap<T>(this IList<T> list, int indexA, int indexB) {
        T tmp = list[indexA];
        list[indexA] = list[indexB];
        list[indexB] = tmp;
        return list;
    }

    /// <summary>
    /// Fisher–Yates shuffle: n counts down from the end, and each slot n receives an element chosen
    /// uniformly from positions 0..n, so every order is equally likely. Lists of 0 or 1 elements
    /// stay unchanged.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
    	System.Random rng = new System.Random();
    	
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
	
	public static T randomElement<T>(this IList<T> list)
	{
		if (list == null || list.Count == 0)
			return default(T);
		
		// With int arguments Range excludes the upper bound, so the index always stays within
		// 0..Count-1.
		return list[UnityEngine.Random.Range(0,list.Count)];
	}
	
	/// <summary>
	/// Returns the label's UILocalize and adds one when it is missing. When addIfNotExists is
	/// false, a label without one returns null.
	/// </summary>
	public static UILocalize getLocalize(this UILabel lbl, bool addIfNotExists = true)
	{
		if (lbl == null) {
			return null;
		}
		
		UILocalize loc = lbl.GetComponent<UILocalize>();
		
		if ( loc == null && addIfNotExists ) {
			loc = lbl.gameObject.AddComponent<UILocalize>();
		}
		
		return loc;
	}

	public static void SetLayerRecursively(this GameObject obj, int newLayer)
	{
		if (obj == null) {
			return;
		}
		
		obj.layer = newLayer;
		
		foreach (Transform child in obj.transform)
		{
			if (obj == null) {
				continue;
			}
			child.gameObject.SetLayerRecursively(newLayer);
		}
	}
	
	/// <summary>
	/// Follows parent links until it reaches a transform with no parent and returns it. A transform
	/// with no parent returns itself.
	/// </summary>
	public static Transform findBaseParent(this Transform transform)
	{
		if ( transform == null ) {
			return null;
		}
		
		Transform curParent = transform;
		while ( curParent.parent != null ) {
			curParent = curParent.parent;
		}
		
		return curParent;
	}
	
	public static Transform containParent(this Transform transform, Transform parentTransform)
	{
		if ( transform == null ) {
			return null;
		}
		
		Transform curParent = transform;
		while ( curParent.parent != null ) {
			if ( curParent == parentTransform ) {
				return curParent;
			}
			curParent = curParent.parent;
		}
		
		return null;
	}
	
	/// <summary>
	/// GetComponentsInChildren includes this transform and, by default, only active descendants.
	/// With strictEqual, names must match in full, and ignoreCase decides case. Otherwise any name
	/// containing childName matches, always case-insensitively; for example "head" finds
	/// "HeadBone".
	/// </summary>
	public static Transform findChildRecursive(this Transform transform, string childName, bool ignoreCase = false, bool strictEqual = true) {
		if ( transform == null ) {
			return null;
		}
		
		if ( strictEqual ) {
			return transform.GetComponentsInChildren<Transform>().FirstOrDefault(a => string.Compare(a.name, childName, ignoreCase) == 0);
		} else {
			return transform.GetComponentsInChildren<Transform>().FirstOrDefault(a => a.name.IndexOf(childName, StringComparison.CurrentCultureIgnoreCase) >= 0);
		}
	}
}
