using UnityEngine;

public static class ViewPortUtils
{
	/// <summary>
	/// On each axis, the signed amount by which the player lies outside [margin, 1 - margin]
	/// (negative on the low side), zero inside.
	/// </summary>
	public static Vector2 GetViewportOffsetToSeePlayer(Vector2 playerViewportPosition, float xMargin, float yMargin)
	{
		return new Vector2(OffsetOutside(playerViewportPosition.x, xMargin), OffsetOutside(playerViewportPosition.y, yMargin));
	}

	private static float OffsetOutside(float position, float margin)
	{
		if(position < margin) return position - margin;
		if(position > 1 - margin) return position - (1 - margin);
		return 0;
	}
}
