using UnityEngine;

public static class Packer
{
	/// <summary>
	/// Packs the specified color into a float. The color values are clamped to 0...1 range.
	/// </summary>
	public static float ToFloat (float x, float y, float z, float w)
	{
		x = (x < 0f) ? 0f : (1f < x) ? 1f : x;
		y = (y < 0f) ? 0f : (1f < y) ? 1f : y;
		z = (z < 0f) ? 0f : (1f < z) ? 1f : z;
		w = (w < 0f) ? 0f : (1f < w) ? 1f : w;
		// Six bits per channel, 24 bits in all, so the int converts to float exactly. Example:
		// x=1, others 0 gives 63.
		return (Mathf.FloorToInt(w * 63f) << 18) | (Mathf.FloorToInt(z * 63f) << 12) |
			(Mathf.FloorToInt(y * 63f) << 6) | Mathf.FloorToInt(x * 63f);
	}

	/// <summary>
	/// Packs the specified color into a float. The color values are clamped to 0...1 range.
	/// </summary>
	public static float ToFloat (Vector4 factor) { return ToFloat(Mathf.Clamp01(factor.x), Mathf.Clamp01(factor.y), Mathf.Clamp01(factor.z), Mathf.Clamp01(factor.w)); }

	/// <summary>
	/// Packs the specified color into a float.
	/// </summary>
	public static float ToFloat (float x, float y, float z)
	{
		x = (x < 0f) ? 0f : (1f < x) ? 1f : x;
		y = (y < 0f) ? 0f : (1f < y) ? 1f : y;
		z = (z < 0f) ? 0f : (1f < z) ? 1f : z;
		// Eight bits per channel in 24 bits; x=1, y=1, z=0 gives 255 | 65280 = 65535.
		return (Mathf.FloorToInt(z * 255f) << 16) | (Mathf.FloorToInt(y * 255f) << 8) | Mathf.FloorToInt(x * 255f);
	}

	/// <summary>
	/// Packs the specified 2D vector into a float.
	/// </summary>
	public static float ToFloat (float x, float y)
	{
		x = x < 0f ? 0f : 1f < x ? 1f : x;
		y = y < 0f ? 0f : 1f < y ? 1f : y;
		// Twelve bits per axis; x=1, y=0 gives 4095.
		return (Mathf.FloorToInt(y * 4095f) << 12) | Mathf.FloorToInt(x * 4095f);
	}
}
