/*
 * Packs [0,1] channels, clamped first, into one float holding an integer: 6 bits per channel for
 * four channels, 8 for three, 12 for two.
 */
using UnityEngine;

public static class Packer
{
	//[0,1] =>[0,63]
	public static float ToFloat(float x,float y,float z,float w)
	{
		x=x<0?0:1<x?1:x;
		y=y<0?0:1<y?1:y;
		z=z<0?0:1<z?1:z;
		w=w<0?0:1<w?1:w;
		// x=1 with the rest 0 gives 63, and w=1 adds 63<<18=16515072. Every overload packs into at
		// most 24 bits, which a float stores exactly.
		return
			(Mathf.FloorToInt(w*63)<<18)+
			(Mathf.FloorToInt(z*63)<<12)+
			(Mathf.FloorToInt(y*63)<< 6)+
			(Mathf.FloorToInt(x*63)<< 0);
	}

	public static float ToFloat(Vector4 factor)
	{
		return ToFloat(Mathf.Clamp01(factor.x),Mathf.Clamp01(factor.y),Mathf.Clamp01(factor.z),Mathf.Clamp01(factor.w));
	}

	//[0,1] =>[0,255]
	public static float ToFloat(float x,float y,float z)
	{
		x=x<0?0:1<x?1:x;
		y=y<0?0:1<y?1:y;
		z=z<0?0:1<z?1:z;
		return
		(Mathf.FloorToInt(z*255)<<16)+
		(Mathf.FloorToInt(y*255)<< 8)+
		(Mathf.FloorToInt(x*255)<< 0);
	}

	//[0,1] =>[0,4095]
	public static float ToFloat(float x,float y)
	{
		x=x<0?0:1<x?1:x;
		y=y<0?0:1<y?1:y;
		return
			(Mathf.FloorToInt(y*4095)<<12)+
			(Mathf.FloorToInt(x*4095)<< 0);
	}
}
