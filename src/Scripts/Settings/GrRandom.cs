/*
 * Shared random-number source wrapping System.Random; setSeed replaces the generator, so the same
 * seed repeats the same sequence.
 */
using System;

public class GrRandom : GrSingleton<GrRandom>
{
    private System.Random mRandom;
    
    public GrRandom()
    {
        mRandom = new System.Random();
    }
    
    ~GrRandom()
    {
    }

    public int getInt(int limit)
    {
        GrDebug.assert(limit >= 0);
        return mRandom.Next(limit);
    }
    
    public int getInt(int min, int max)
    {
        GrDebug.assert(min <= max);
        // Both bounds are inclusive: min 3 and max 5 give a range of 3, Next(3) returns 0 to 2,
        // and the result is 3 to 5.
        int range = 1 + max - min;
        int res = getInt(range);
        return min + res;
    }
    
    public void setSeed(int seed)
    {
        mRandom = new System.Random(seed);
    }
}
