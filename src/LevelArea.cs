using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelArea : MonoBehaviour {

	public Vector3 center; //Position in the world.
	public float radius;

	[SerializeField] // To avoid being cleared when compiling.
	private List<Vector3> hullPoints = new List<Vector3> (); //Positions relative to center.

	private List<Vector3> allLevelPositions = new List<Vector3> ();

	//DEBUG

	private Vector3 gizmoWorldPointSearched;
	private Vector3 gizmoProjectionFound;

	private Vector3 gizmoProjectedLineStart;
	private Vector3 gizmoProjectedLineEnd;
	
	//DEBUG END

	public void CalculateHullPointsCenterAndRadius () {
		allLevelPositions.Clear ();

		//First pass to determine bounds.
		Vector3 min = new Vector3 (float.MaxValue, 0f, float.MaxValue);
		Vector3 max = new Vector3 (float.MinValue, 0f, float.MinValue);

		GameObject[] levelCubes = GameObject.FindGameObjectsWithTag ("Cube");
		foreach (GameObject levelCube in levelCubes) {
			Vector3 position = levelCube.transform.position;
			
			allLevelPositions.Add (position);

			min.x = Mathf.Min (min.x, position.x);
			min.z = Mathf.Min (min.z, position.z);

			max.x = Mathf.Max (max.x, position.x);
			max.z = Mathf.Max (max.z, position.z);
		}

		//Handling the case where all cubes are in a line. Quick hull doesn't detect that
		//case in which the hull is a single line or a point.
		List<Vector3> hullPointsLocal = new List<Vector3> ();
		Vector3 newCenter = Vector3.zero;
		float newRadius = 0f;
		// Equal X or equal Z extents mean all cubes lie on an axis-aligned line or a single point;
		// the hull is then just the min/max corners. With no cubes, min and max stay at the float
		// extremes.
		if (min.x == max.x || min.z == max.z) {
			hullPointsLocal.Add (min);
			hullPointsLocal.Add (max);

			//Center

			newCenter = (min + max) / 2f;

			//Radius

			newRadius = (newCenter - min).magnitude;
		} else {
			hullPointsLocal = QuickHull (allLevelPositions);

			//Center

			newCenter = GetCentroid (hullPointsLocal);

			//Radius

			newRadius = GetRadius (newCenter, hullPointsLocal);
		}

		hullPoints.Clear ();
		// Zero offset, so hull points are stored as world positions despite the field comment.
		Vector2 relativePoint = Vector2.zero;
		foreach (Vector3 hullPoint in hullPointsLocal) {
			hullPoints.Add (new Vector3 (hullPoint.x + relativePoint.x, hullPoint.y, hullPoint.z + relativePoint.y));
		}

		center = newCenter;
		radius = newRadius;
	}

	public List<Vector3> GetHullPoints () {
		return hullPoints;
	}

	public Vector3 GetPointInLevelArea (Vector3 worldPoint) {
		// Two or fewer points enclose no area, so the point is returned unchanged.
		if (hullPoints.Count < 3) { //No possible area to restrain the point.
			return worldPoint;
		}
		
		//DEBUG
		gizmoWorldPointSearched = worldPoint;
		gizmoProjectionFound = Vector3.zero;
		//DEBUG END

		//Determining if the point is inside the hull.
		bool pointInHull = true; //Optimistic start :)
		
		int countClockwiseSides = 0;
		int countCounterClockwiseSides = 0;
		int pointsCount = hullPoints.Count;
		for (int i = 0; i < pointsCount; ++i) {
			if (hullPoints[i] == worldPoint) { //The point is one of the hull's points.
				return worldPoint;
			}

			float p1x = hullPoints[i].x;
			float p1z = hullPoints[i].z;
			int i2 = (i + 1) % pointsCount;
			float p2x = hullPoints[i2].x;
			float p2z = hullPoints[i2].z;
			
			float ptx = worldPoint.x;
			float ptz = worldPoint.z;
			
			// 2D cross product of the edge and the point; a point on the same side of every edge
			// is inside a convex hull regardless of winding.
			float DotProduct = (ptx-p1x)*(p2z-p1z)-(ptz-p1z)*(p2x-p1x);
			if(DotProduct > 0) {
				countClockwiseSides++;
			}
			if(DotProduct < 0) {
				countCounterClockwiseSides++;
			}

			// Once the point has been on both sides of some edges, it is outside and the scan can
			// stop.
			if(countClockwiseSides > 0 && countCounterClockwiseSides > 0) { //Point not in hull, so quit the loop.
				pointInHull = false;
				break;
			}
		}
		if(pointInHull) { //Inside it.
			return worldPoint;
		}

		//Point NOT in hull, so modifing it so it stays tangent to the contour of the world geometry.
		Vector3 bestWorldPointToStandOn = worldPoint; //At the beginning the point in the hull is the best.
		float distBestPointSqrd = float.MaxValue;

		//Projecting to all the edges of the hull.
		for (int i = 0; i < pointsCount; ++i) {
			Vector3 projection = hullPoints[i] + Vector3.Project(worldPoint - hullPoints[i], hullPoints[(i + 1) % pointsCount] - hullPoints[i]);

			// Negative dot means the projection lies strictly between the two edge endpoints.
			if (Vector3.Dot (hullPoints[i] - projection, hullPoints[(i + 1) % pointsCount] - projection) < 0f) { //Check if projection is inside the segment.
				float distWorldPointSearchedSqrd = (worldPoint - projection).sqrMagnitude;
				if (distWorldPointSearchedSqrd < distBestPointSqrd) {
					distBestPointSqrd = distWorldPointSearchedSqrd;
					bestWorldPointToStandOn = projection;
					
					//DEBUG
					gizmoProjectionFound = bestWorldPointToStandOn;

					gizmoProjectedLineStart = hullPoints[i];
					gizmoProjectedLineEnd = hullPoints[(i + 1) % pointsCount];
					//DEBUG END
				}
			}
		}
		
		//Since projections may be outside the area of a straight line, with this loop we test the vertices too.
		for (int i = 0; i < pointsCount; ++i) {
			float distWorldPointSearchedSqrd = (worldPoint - hullPoints[i]).sqrMagnitude;
			if (distWorldPointSearchedSqrd < distBestPointSqrd) {
				distBestPointSqrd = distWorldPointSearchedSqrd;
				bestWorldPointToStandOn = hullPoints[i];
			}
		}

		return bestWorldPointToStandOn;
	}

	//Adapted from http://www.algorithmist.com/index.php/Convex_Hull
	private List<Vector3> QuickHull(List<Vector3> pointsOfTheSet) {
		List<Vector3> hull = new List<Vector3>();
		
		if (pointsOfTheSet.Count < 3) {
			return new List<Vector3>(pointsOfTheSet);
		}		
		
		//Since the points here are in the X Z plane, we need to use Vector3.x and Vector3.z instead of 
		//Vector2.x and Vector2.y on Wikipedia's page.
		int minPointIndex = -1;
		int maxPointIndex = -1;

		float minX = float.MaxValue;
		float maxX = float.MinValue;

		for(int i = 0; i < pointsOfTheSet.Count; ++i) {
			if(pointsOfTheSet[i].x < minX) {
				minX = pointsOfTheSet[i].x;
				minPointIndex = i;
			}
			if(pointsOfTheSet[i].x > maxX) {
				maxX = pointsOfTheSet[i].x;
				maxPointIndex = i;
			}
		}

		// With several points sharing the extreme X, the first one found is used.
		Vector3 A = pointsOfTheSet[minPointIndex];
		Vector3 B = pointsOfTheSet[maxPointIndex];
		hull.Add(A);
		pointsOfTheSet.Remove(A);
		
		hull.Add(B);
		pointsOfTheSet.Remove(B);
		
		List<Vector3> leftSet = new List<Vector3>();
		List<Vector3> rightSet = new List<Vector3>();
		
		for(int i = 0; i < pointsOfTheSet.Count; ++i) {
			Vector3 p = pointsOfTheSet[i];
			// Points exactly on line AB get +1 from Vector3Location and go to rightSet.
			if(Vector3Location(A, B, p) == -1) {
				leftSet.Add(p);
			} else {
				rightSet.Add(p);
			}
		}
		
		HullSet(A, B, rightSet, hull);
		HullSet(B, A, leftSet, hull);
		
		return hull;
	}
	
	/// <summary>
	/// Absolute 2D cross product: twice the triangle area, proportional to C's distance from line
	/// AB, which is enough for comparison.
	/// </summary>
	private float Distance(Vector3 A, Vector3 B, Vector3 C) {
		float ABx = B.x - A.x;
		float ABz = B.z - A.z;
		float num = ABx * (A.z - C.z) - ABz * (A.x - C.x);
		if(num < 0) {
			num = -num;
		}
		return num;
	}
	
	//The points in poinstOfTheSet are the points that are completely outside hull[i] - hull[i+1] boundary.
	//This function adds all the vertices that lie on the convex hull    
	private void HullSet(Vector3 A, Vector3 B, List<Vector3> set, List<Vector3> hull) {
		// New hull points go before B, keeping the hull ordered between A and B.
		int insertPosition = hull.IndexOf (B);
		if(set.Count == 0) {
			return;
		}

		if (set.Count == 1) {
			Vector3 p = set[0];
			set.Remove(p);
			hull.Insert(insertPosition, p);
			return;
		}

		float dist = float.MinValue;
		int furthestPointIndex = -1;
		for(int i = 0; i < set.Count; ++i) {
			Vector3 p = set[i];
			float distance = Distance(A, B, p);
			if(distance > dist) {
				dist = distance;
				furthestPointIndex = i;
			}
		}
		
		Vector3 P = set[furthestPointIndex];
		set.RemoveAt(furthestPointIndex);
		hull.Insert(insertPosition, P);
		
		//Determine who's to the left of AP
		List<Vector3> leftSetAP = new List<Vector3>();
		for(int i = 0; i < set.Count; ++i) {
			Vector3 M = set[i];
			// The same point may land in neither subset; those lie inside triangle A-P-B and are
			// dropped.
			if(Vector3Location(A, P, M) == 1) {
				leftSetAP.Add(M);
			}
		}
		
		//Determine who's to the left of PB
		List<Vector3> leftSetPB = new List<Vector3>();
		for(int i = 0; i < set.Count; ++i) {
			Vector3 M = set[i];
			if(Vector3Location(P, B, M) == 1) {
				leftSetPB.Add(M);
			}
		}
		HullSet(A, P, leftSetAP, hull);
		HullSet(P, B, leftSetPB, hull);
	}
	
	private float Vector3Location(Vector3 A, Vector3 B, Vector3 P) {
		float cp1 = (B.x - A.x) * (P.z - A.z) - (B.z - A.z) * (P.x - A.x);
		// Never returns 0; collinear points count as -1.
		return (cp1 > 0) ? 1 : -1;
	}

	private Vector3 GetCentroid(List<Vector3> polygon) {
		//http://www.seas.upenn.edu/~sys502/extra_materials/Polygon%20Area%20and%20Centroid.pdf
		
		float A = 0.0f;
		float Cx = 0.0f;
		float Cz = 0.0f;
		// Two points have no area, so the midpoint is used.
		if (polygon.Count == 2) { //e.g. levels that have all pads on the same line.
			return (polygon[0] + polygon[1]) / 2f;
		}
		int Prev = 0;
		int Now = polygon.Count - 1;
		// Shoelace sum over each edge, Now trailing Prev by one with wraparound; A accumulates
		// twice the signed area.
		for (; Prev < polygon.Count; Now = Prev++) {
			float op = (polygon [Prev].x * polygon [Now].z - polygon [Now].x * polygon [Prev].z);
			A += op;
			Cx += (polygon [Prev].x + polygon [Now].x) * op;
			Cz += (polygon [Prev].z + polygon [Now].z) * op;
		}
		
		// Near-zero or negative accumulated area returns the origin, so a hull wound the other way
		// also gives zero.
		if (A < 1e-07f) { //Safety reasons.
			return Vector3.zero;
		}
		A /= 2f;
		// Standard polygon centroid: each coordinate sum divided by 6 times the area.
		return new Vector3 (Cx / (6 * A), 0.0f, Cz / (6 * A));
	}
	
	/// <summary>
	/// Returns the distance to the farthest hull vertex; 0 for an empty list.
	/// </summary>
	private float GetRadius (Vector3 center, List<Vector3> polygon) {
		float radiusSquared = 0f;
		int pCount = polygon.Count;
		for (int i = 0; i < pCount; ++i) {
			Vector3 p = polygon[i];
			if((center - p).sqrMagnitude > radiusSquared) {
				radiusSquared = (center - p).sqrMagnitude;
			}
		}
		return Mathf.Sqrt (radiusSquared);
	}
}
