/*
 * Maps a Direction to a unit vector on the XZ plane; any value except Down, Right or Left gives
 * Vector3.forward.
 */
using UnityEngine;

public static class DirectionUtils {
	public static Vector3 GetDirectionVector3 (Direction dir) {
		Vector3 vecDir = Vector3.forward;
		
		switch (dir) {
		case Direction.Down:
			vecDir = Vector3.back;
			break;
		case Direction.Right:
			vecDir = Vector3.right;
			break;
		case Direction.Left:
			vecDir = Vector3.left;
			break;
		}
		
		return vecDir;
	}
}
