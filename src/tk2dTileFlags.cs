/*
 * Marks tile flips on X and Y and a 90-degree turn as combinable bits.
 */
using System;

[Flags]
public enum tk2dTileFlags
{
	None = 0,
	/// <summary>
	/// Bit 24, that is 1 &lt;&lt; 24; FlipY and Rot90 take bits 25 and 26, so all three can be
	/// OR-ed together.
	/// </summary>
	FlipX = 16777216,
	FlipY = 33554432,
	Rot90 = 67108864
}
