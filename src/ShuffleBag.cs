using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*	A bag class that keeps track of items removed so as to ensure that all the items are removed once before anyone is removed twice.
 */

public class ShuffleBag<T> {
	
	/// <summary>
	/// Holds the items; getNext reorders this list in place, so getData returns them in draw order,
	/// not insertion order.
	/// </summary>
	private List<T> types;
	
	private int cursorMax;
	/// <summary>
	/// Items above cursorCurrent have already been handed out this round; indices 0..cursorCurrent
	/// are still undrawn.
	/// </summary>
	private int cursorCurrent;
   
    public ShuffleBag(int _size = 20) {
        types = new List<T>(_size);
    }

    public ShuffleBag(T[] _array)
	{
		types = new List<T>(_array);
		shuffleAll();
	}

    public void shuffleAll()
	{
		// The cursor is reset after shuffling so a new round starts over the whole list.
		T[] tempAray = ArrayTools.shuffle(types.ToArray());
		types = new List<T>(tempAray);
		ResetCursor();
	}
	
	public bool Contains(T _object) {
		return types.Contains(_object);
	}

    public void remove(T _object)
	{
		if (Contains(_object)) {
			types.Remove(_object);
			ResetCursor();
		}
	}
	
	public void Add(T _object, int _quantity)
	{
		for (int i = 0; i < _quantity; i++) {
			types.Add(_object);
		}
		ResetCursor();
	}

    public void setData(List<T> _data)
	{
		types = _data;
		// shuffleAll already resets the cursor, so the second reset changes nothing.
		this.shuffleAll();
		ResetCursor();
	}
	
	/// <summary>
	/// With 5 items the cursor starts at 4; an empty list gives -1.
	/// </summary>
	private void ResetCursor() {
		cursorMax = this.types.Count - 1;
		cursorCurrent = cursorMax;
	}

    public List<T> getData() {
		return types;
	}

    public T getNext()
	{
		// When one item or none is left undrawn, a new round starts and index 0 is returned; on an
		// empty bag types[0] throws.
		if (cursorCurrent < 1) {
			ResetCursor();
			return types[0];
		}
		// The int Range excludes its upper bound, so the swap never picks the cursor slot itself.
		int pos = UnityEngine.Random.Range(0, cursorCurrent);
		
		T temp  = this.types[pos];
		this.types[pos] = this.types[cursorCurrent];
		this.types[cursorCurrent] = temp;
		
		
		cursorCurrent--;
		
		return temp;
	}
} //	END OF SHUFFLEBAG

// Random list creator
public static class ShuffleList {
	// Shuffle list
	public static void Shuffle<T>(this IList<T> list) {
		for (int i = 0; i < list.Count; i++) {
			T temp = list[i];
			// Range(i, Count) includes i, letting an item stay where it is.
			int randomIndex = UnityEngine.Random.Range(i, list.Count);
			list[i] = list[randomIndex];
			list[randomIndex] = temp;
		}
	}
} //	END OF SHUFFLELIST
