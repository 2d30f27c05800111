using System;
using System.Collections.Generic;
using UnityEngine;
//Heap
public class Heap
{

	
	public CMPDelegate cmp;
	/// <summary>
	/// Binary min-heap stored in a list: children of i are at 2i+1 and 2i+2, and the parent is at
	/// (i-1)&gt;&gt;1. Lower cmp comes first; by default that is the node with the smaller f.
	/// </summary>
	private List<Node> nodes;
	public string name = "Heap";
	/// <summary>
	/// Constructor for Heap class
	/// </summary>
	/// <param name="newCmp">comparison function for heap</param>
	public Heap(CMPDelegate newCmp = null)
	{
		// A null comparer falls back to ordering by f.
		cmp = newCmp == null ? DefaultCMP : newCmp;
		nodes = new List<Node>();
		
	}
	/// <summary>
	///  Comparison function  
	/// </summary>
	/// <param name="x">first variable for comparison</param>
	/// <param name="y">second variable for comparison</param>
	/// <returns>
	/// 		-1 if x<y
	/// 		0 if x==y
	/// 		1 if x>y
	/// 	</returns>
	public int DefaultCMP(Node x, Node y)
	{
		if (x.f < y.f)
			return -1;
		else if (x.f > y.f)
			return 1;
		else
			return 0;
	}
	
	/// <summary>
	/// ->->->
	/// push the item onto the heap 
	/// maintaining the heap invariant.
	/// </summary>
	/// <param name="array">array (list) for heap</param>
	/// <param name="item">item for adding to heap</param>
	/// <param name="newCmp">comparison function</param>
	/// <returns>
	///  return the pushed item
	///  
	///  		</returns>
	public Node HeapPush(ref List<Node> array , Node item, CMPDelegate newCmp = null)
	{
		if (newCmp == null)
			newCmp = DefaultCMP;
		// The new item starts at the end and moves toward the root past any larger parent. Each
		// static method takes its comparer per call rather than using cmp.
		array.Add(item);
		return SiftDown(ref array,0, array.Count - 1, newCmp);
	}
	
	/// <summary>
	/// <-<-<-
	///  pop and return the smallest item from the heap,
	///  maintaining the heap invariant.
	/// </summary>
	/// <param name="array">array (list) for heap</param>
	/// <param name="newCmp">comparison function</param>
	/// <returns>return element[0] from array</returns>
	public Node HeapPop(ref List<Node> array , CMPDelegate newCmp = null)
	{
		
		if (newCmp == null)
			newCmp = DefaultCMP;
	
			// Throws on an empty list. The last element fills the root and then moves down, so
			// removal stays O(log n).
			Node last = array[array.Count - 1];
			array.RemoveAt(array.Count - 1);
			Node returnitem;
			if (array.Count > 0)
			{
				returnitem = array[0];
				array[0] = last;
				
				SiftUp(ref array,0, newCmp);
				
			}
			else
				returnitem = last;
			return returnitem;
	}
	/// <summary>
	///  pop and return the current smallest value, and add the new item
	///  
    ///  This is more efficient than heappop() followed by heappush(), and can be
    ///  more appropriate when using a fixed size heap.Note that the value
    ///  returned may be larger than item! That constrains reasonable uses of
    ///  This routine unless written as part of a conditional replacement:
	///  
	/// </summary>
	/// <param name="array">array (list) for heap</param>
	/// <param name="item">item for replacing</param>
	/// <param name="newCmp">compare function</param>
	/// <returns>return element[0] from array</returns>
	public Node HeapReplace( ref List<Node> array , Node item, CMPDelegate newCmp = null)
	{
		
		if (newCmp == null)
			newCmp = DefaultCMP;
		
			// Throws on an empty heap. The returned old root may be larger than the new item.
			Node returnitem = array[0];
			array[0] = item;
			SiftUp(ref array,0, newCmp);
		
		return returnitem;
	}
	/// <summary>
	/// 
	/// Fast version of a heappush followed by a heappop.
	/// 
	/// </summary>
	/// <param name="array">array (list) for heap</param>
	/// <param name="item">item for replacing</param>
	/// <param name="newCmp">compare function</param>
	/// <returns>return the smaller of item and element[0] from array</returns>
	public Node HeapPushPop(ref List<Node> array , Node item, CMPDelegate newCmp = null)
	{
		
		if (newCmp == null)
			newCmp = DefaultCMP;
		// If the item is not larger than the root, it is returned at once and the heap is
		// unchanged.
		if (array.Count > 0 && newCmp(array[0], item) < 0)
		{
			Node temp = item;
			item = array[0];
			array[0] = temp;
			SiftUp(ref array,0, newCmp);
		}
		return item;
	}
	/// <summary>
	/// Transform list into a heap, in-place, in O(len(x)) time. 
	/// </summary>
	/// <param name="array">array with nodes contain cost for order </param>
	/// <param name="newCmp">compare function</param>
	/// <returns>return a list with the nodes placed by each sift-up</returns>
	public List<Node> HeapifyH(ref List<Node> array, CMPDelegate newCmp)
	{
		int i = 0;
		if (newCmp == null)
			newCmp = DefaultCMP;
		
			List<Node> returnArray = new List<Node>();
			returnArray.Reverse();
			// Only the indices below Count/2 have children. Going from the last of them back to 0
			// builds the heap bottom-up, e.g. 7 nodes process 2, 1, 0.
			List<int> indices = ParentIndices(array);
			indices.Reverse();
			foreach(int j in indices)
			{
				i = j;
			   
				
				returnArray.Add(SiftUp(ref array,  i, newCmp));
			}
			
		
		return returnArray;
	}

	
	/// <summary>
	/// Lists 0 to Count/2-1; integer division already floors the count.
	/// </summary>
	private List<int> ParentIndices(List<Node> array)
	{
		List<int> lint = new List<int>();
		for (int i = 0; i < (int)Mathf.Floor(array.Count / 2); i++)
		{
			lint.Add(i);
		}
		return lint;
	}

	public Node HeapUpdateItem(ref List<Node> array , Node item, CMPDelegate newCmp = null)
	{
		if (newCmp == null)
			newCmp = DefaultCMP;
		// The item must already be in the heap. IndexOf gives -1 otherwise, which makes the index
		// invalid.
		int pos = array.IndexOf(item);
		// Moves a node whose key changed toward the root and then back down, so both a decrease
		// and an increase are handled.
		SiftDown(ref array, 0, pos, newCmp);
		return SiftUp(ref array,pos, newCmp);
	}
	/// <summary>
	/// Sift-up the node
	/// </summary>
	/// <param name="array">array with nodes</param>
	/// <param name="pos">position for sifting up</param>
	/// <param name="newCmp">Compare funcntion</param>
	/// <returns>return the sifted item at its final position</returns>
	public Node SiftUp(ref List<Node> array, int pos, CMPDelegate newCmp = null)
	{
		if (newCmp == null)
			newCmp = DefaultCMP;
		int endPos = array.Count;
		Node newItem = array[pos];
		int childPos;
		int rightPos;
		int start = pos;
		newItem = array[pos];
		childPos = 2 * pos + 1;
		while (childPos < endPos)
		{
			rightPos = childPos + 1;
			// On a tie the right child is taken.
			if (rightPos < endPos && !(newCmp(array[childPos], array[rightPos]) < 0))
				childPos = rightPos;
			array[pos] = array[childPos];
			pos = childPos;
			childPos = 2 * pos + 1;
		}
		array[pos] = newItem;
		return SiftDown(ref array,start, pos, newCmp);
	}
	/// <summary>
	/// Restores an item to the heap by placing it between startPos and pos.
	/// </summary>
	/// <param name="array">array with nodes</param>
	/// <param name="startPos">array's  start position </param>
	/// <param name="pos">new position for item for adding to heap.</param>
	/// <param name="newCmp">compare function</param>
	/// <returns>return the item at its final position</returns>
	public Node SiftDown( ref List<Node> array ,int startPos, int pos, CMPDelegate newCmp = null)
	{
		if (newCmp == null)
			newCmp = DefaultCMP;
		Node newItem = array[pos];
		while (pos > startPos)
		{
			int parentPos = (pos - 1) >> 1;
			Node parent = array[parentPos];
			if (newCmp(newItem, parent) < 0)
			{
				array[pos] = parent;
				pos = parentPos;
			}
			else
				break;
		}
		array[pos] = newItem;
		
		return array[pos];
	}

	public Node Push(Node x)
	{
		
		return HeapPush(ref nodes, x, cmp);
	}

	public Node Pop()
	{
		Node x = HeapPop(ref nodes, cmp);
		
		return x;
	}

	public Node Peek()
	{
		// Throws when the heap is empty; check Empty first.
		return nodes[0];
	}
	
	public bool Contains(Node x)
	{
		return nodes.Contains(x);
	}

	public Node Replace(Node x)
	{
		return HeapReplace(ref nodes, x, cmp);
	}

	public Node PushPop(Node x)
	{
		return HeapPushPop(ref nodes, x, cmp);
	}

	public List<Node> Heapify()
	{

		return HeapifyH(ref nodes, cmp);
	}

	public Node UpdateItem(Node x)
	{
		return HeapUpdateItem(ref nodes, x, cmp);
	}

	public List<Node> Clear()
	{
		nodes.Clear();
		// Returns the internal list itself, so changes made through it affect this heap.
		return nodes;
	}

	public bool Empty()
	{
		return nodes.Count == 0;
	}

	public int Size()
	{
		return nodes.Count;
	}

	/// <summary>
	/// Shallow copy that shares the nodes and uses the default f comparer, not this heap's cmp.
	/// </summary>
	public Heap Clone()
	{
		Heap heap = new Heap();
		heap.nodes.AddRange(nodes.ToArray());
		return heap;
	}

	public Node[] toArray()
	{
		return nodes.ToArray();
	}



	public delegate int CMPDelegate (Node x, Node y);
}
