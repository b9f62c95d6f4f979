/*
 * Keeps items in an array-backed binary heap whose root is the smallest item for MIN_HEAP or the
 * largest for MAX_HEAP. The constructor fixes the ordering by choosing a comparison, so sifting
 * only asks whether one item belongs above another. Push appends and sifts up, doubling the array
 * when full; Pop moves the last item to the root and sifts down.
 */
using System;
using System.Collections.Generic;

class BinaryHeap<T> where T : IComparable
{
	public enum PROPERTY
	{
		MIN_HEAP,
		MAX_HEAP
	}

	static readonly PROPERTY default_property = PROPERTY.MIN_HEAP;

	T[] _items = null;
	static readonly int default_capacity = 32;
	int _capacity;
	Comparison<T> _cmp;

	public int Count
	{
		get; private set;
	}

	public BinaryHeap ( ) : this ( default_capacity, default_property ) { }

	public BinaryHeap ( int capacity ) : this ( capacity, default_property ) { }

	public BinaryHeap ( PROPERTY property ) : this ( default_capacity, property ) { }

	public BinaryHeap ( int capacity, PROPERTY property )
	{
		// MIN_HEAP compares normally; every other value reverses the arguments, so the larger item
		// counts as smaller and rises to the root.
		switch ( property ) {
		case PROPERTY.MIN_HEAP:
			_cmp = ( T x, T y ) => {
				return x.CompareTo ( y );
			};
			break;
		default:
			_cmp = ( T x, T y ) => {
				return y.CompareTo ( x );
			};
			break;
		}

		_capacity = capacity;
		_items = new T[_capacity];
	}

	public void Push ( T item )
	{
		if ( Count >= _capacity ) {
			Extends ( );
		}

		_items[Count] = item;
		SiftUp ( Count );
		Count++;
	}

	/// <summary>
	/// Requires Count &gt; 0: on an empty heap the read at index -1 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public T Pop ( )
	{
		T top = _items[0];

		_items[0] = _items[Count - 1];
		SiftDown ( 0 );
		Count--;

		return top;
	}

	public bool Contains ( T item )
	{
		if ( item == null ) {
			return false;
		}

		for ( int i = 0; i < Count; i++ ) {
			if ( item.Equals ( _items[i] ) ) {
				return true;
			}
		}

		return false;
	}

	T Find ( Predicate<T> match )
	{
		foreach ( var child in _items ) {
			if ( match ( child ) ) {
				return child;
			}
		}

		return default ( T );
	}

	/// <summary>
	/// Yields items in array order, which is heap order, not sorted order.
	/// </summary>
	public IEnumerator<T> GetEnumerator ( )
	{
		for ( int i = 0; i < Count; i++ ) {
			yield return _items[i];
		}
	}

	void SiftUp ( int child_index )
	{
		// E.g. child 5 has parent 2; child 0 yields parent 0 and compares with itself, which ends
		// the recursion at the root. Equal items are not swapped.
		int parent_index = ( child_index - 1 ) / 2;

		if ( _cmp ( _items[child_index], _items[parent_index] ) < 0 ) {
			Swap ( parent_index, child_index );
			SiftUp ( parent_index );
		}
	}
	void SiftDown ( int parent_index )
	{
		int child_index1 = 2 * parent_index + 1; // left child index
		int child_index2 = 2 * parent_index + 2; // right child index
		// Picks whichever of the parent and its existing children belongs on top; only positions
		// below Count are considered.
		int target_index = parent_index;

		if ( child_index1 < Count && _cmp ( _items[child_index1], _items[target_index] ) < 0 ) {
			target_index = child_index1;
		}
		if ( child_index2 < Count && _cmp ( _items[child_index2], _items[target_index] ) < 0 ) {
			target_index = child_index2;
		}

		if ( target_index != parent_index ) {
			Swap ( parent_index, target_index );
			SiftDown ( target_index );
		}
	}

	void Swap ( int parent_index, int child_index )
	{
		T tmp = _items[parent_index];

		_items[parent_index] = _items[child_index];
		_items[child_index] = tmp;
	}

	void Extends ( )
	{
		// E.g. 32 slots become 64, with the old items copied to the same indices.
		_capacity *= 2;

		T[] tmp = _items;

		_items = new T[_capacity];
		tmp.CopyTo ( _items, 0 );
	}
}
