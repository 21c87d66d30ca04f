/*
 * Dictionary keyed by int that stores each key as its decimal string in an inner
 * Dictionary<string, T>, so key 42 is held as "42"; internalDict returns that same inner instance,
 * so edits through it show up here.
 */
using System.Collections.Generic;

public class GrIntDict<T>
{
	#region Public

	public GrIntDict()
	{
		mDict = new Dictionary<string, T>();
	}

	// default stuff

	public void Add(int key, T value)
	{
		mDict.Add(key.ToString(), value);
	}

	public void Remove(int key)
	{
		mDict.Remove(key.ToString());
	}

	public bool ContainsKey(int key)
	{
		return mDict.ContainsKey(key.ToString());
	}

	public bool TryGetValue(int key, out T value)
	{
		return mDict.TryGetValue(key.ToString(), out value);
	}

	public void Clear()
	{
		mDict.Clear();
	}

	public T this[int key] 
	{
		get { return mDict[key.ToString()]; }
		set { mDict[key.ToString()] = value; }
	}

	// Get key/values collection
	public Dictionary<string, T> internalDict
	{
		get { return mDict; }
	}
	
	// Get keys count
	public int Count
	{
		get { return mDict.Count; }
	}
	#endregion
	
	#region private

	Dictionary<string, T> mDict;

	#endregion
}
