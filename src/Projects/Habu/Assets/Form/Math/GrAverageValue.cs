using System;
using UnityEngine;

public class GrAverageValue
{
	#region Public
	
	/// <summary>
	/// Constructor.
	/// </summary>
	public GrAverageValue()
	{
	}
	
	/// <summary>
	/// Initialize the structures.
	/// </summary>
	/// <param name="bufferSize">Buffer size.</param>
	public void init(int bufferSize)
	{
		// Must be called before addValue with bufferSize of at least 1.
		mBuffer = new float[bufferSize];
		for(int i = 0; i < bufferSize; i++)
		{
			mBuffer[i] = 0f;
		}
		mBufferIndex = 0;
		mBufferCount= 0f;
		mAverage = 0f;
		mTotal = 0f;
		mBufferCapacity = bufferSize;
	}
	
	/// <summary>
	/// Add value to the buffer.
	/// </summary>
	/// <param name="val">Value.</param>
	public void addValue(float val)
	{
		// Count stops at capacity, so the average covers the last N values. With capacity 3 and
		// values 3, 6, 9, 12, the total is 27 and the average 9.
		mBufferCount++;
		if(mBufferCount > mBufferCapacity)
			mBufferCount = mBufferCapacity;
		
		// The index moves before writing, so the first value lands in slot 1, or slot 0 when
		// capacity is 1.
		mBufferIndex++;
		if(mBufferIndex>= mBufferCapacity)
			mBufferIndex = 0;
		
		float oldVal = mBuffer[mBufferIndex];
		
		mBuffer[mBufferIndex] = val;
		
		//new total
		mTotal += (val - oldVal) ;
		mAverage = mTotal / mBufferCount;
		
	}
	
	/// <summary>
	/// Gets the average.
	/// </summary>
	/// <value>The average.</value>
	public float average
	{ 
		get 
		{ 
			return mAverage; 
		}		
	}
	
	#endregion

	#region Private attributes

	float[] mBuffer;
	int mBufferIndex;
	float mBufferCount;
	int mBufferCapacity;
	float mAverage;
	float mTotal;

	#endregion
}
