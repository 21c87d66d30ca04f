/*
 * Generic and float helpers: a range clamp, a sine easing curve and a power-of-two test, with no
 * shared state.
 */
using UnityEngine;
using System;

public static class GrMaths
{
    public static T Clamp<T>(T value, T min, T max) where T: IComparable<T>
    {
        var result = value;
        if (value.CompareTo(max) > 0)
            result = max;
        if (value.CompareTo(min) < 0)
            result = min;
        return result;
    }
    
    public static float sineSmooth(float value)
    {
        // Maps 0..1 onto -π/2..π/2 so the sine runs -1..1; rescaling then gives 0→0, 0.5→0.5, 1→1
        // with flat ends.
        float f1 = (value * 2f - 1f) * (Mathf.PI / 2f);
        float f2 = Mathf.Sin(f1);
        float f4 = (f2 + 1f) / 2f;
        return f4;
    }
    
    
    public static bool isPowerOf2( int val )
    {
        int l = 0;
        for( int i = 0, count = 32; i < count; ++i )
        {
            // Counts set bits over all 32 positions; exactly one means a power of two, so 8 gives
            // true while 6 or 0 give false.
            if( ( val & ( 1 << i ) ) != 0 )
                l++;
        }
        return l == 1;
    }
}
