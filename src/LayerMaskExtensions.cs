/*
 * LayerMask is a struct, so each method changes only its own copy and callers must keep the
 * returned mask.
 */
using UnityEngine;

public static class LayerMaskExtensions
{
    public static LayerMask Set(this LayerMask thisMask, LayerMask mask)
    {
        thisMask = thisMask.value | mask.value;
        return thisMask;
    }

	public static LayerMask Set(this LayerMask thisMask, params string[] layerNames)
	{
		return thisMask.Set( LayerMask.GetMask( layerNames ) );
	}

    public static bool IsSet(this LayerMask thisMask, LayerMask mask)
    {
        return (thisMask.value & mask.value) != 0;
    }

	public static bool IsSet(this LayerMask thisMask, params string[] layerNames)
	{
		return thisMask.IsSet( LayerMask.GetMask( layerNames ) );
	}

    public static LayerMask Invert(this LayerMask thisMask)
    {
    	// Flips all 32 bits, unused layers included.
    	thisMask.value = ~thisMask.value;
    	return thisMask;
    }

	//Used for debugging layermasks
	public static string Output(this LayerMask thisMask)
	{
		char[] arr = new char[32];
		int cur = 0;

		int value = thisMask.value;
		while( cur < 32 )
		{
			// Writes bit 0 first, so layer 0 is the leftmost character: a value of 5 prints as 101
			// followed by 29 zeros.
			arr[cur++] = ((value & 1) == 1 ? '1' : '0');
			value >>= 1;
		}
		return new string( arr );
	}
} //LayerMask
