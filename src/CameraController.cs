/*
 * Drives a camera that looks at the ground plane y = 0 and keeps a focus point on that plane,
 * cameraDistance away along its view direction. On level start it either plays an intro, sweeping
 * from straight above the level centre to a stored position and tilt, or places itself at once.
 * LateUpdate eases toward cameraTargetPosition and, once the rotation matches, hands control to
 * input. MoveCamera and ApplyZoomDelta then change the focus point and distance, writing
 * cameraTargetPosition as well so LateUpdate does not pull the camera back.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : MonoBehaviour
{
	private Camera myCamera;
	private LevelArea levelArea;
	/// <summary>
	/// Horizontal plane through the origin; every viewport-to-world conversion in this class hits
	/// this plane.
	/// </summary>
	private Plane levelPlane;
	private List<Vector3> hullPoints;

	/// <summary>
	/// Distance from the camera to worldFocusPoint along transform.forward; recomputed from the
	/// real position when the intro ends and clamped by zooming.
	/// </summary>
	public float cameraDistance = 8.5f;

	[SerializeField]
	private Vector3 cameraRotation = new Vector3(60, -14, 0);
	[SerializeField]
	private float cameraMinDistance = 7.5f, cameraMaxDistance = 13,
		viewportXMargin = 0.15f, viewportYMargin = 0.275f;

	private Vector2 viewportCenter = new Vector2(0.5f, 0.5f), viewportDeltaPosition;

	private Vector3 worldFocusPoint, cameraTargetPosition;
	private Quaternion cameraRotationQuaternion;

	private float cameraMoveSpeed = 5, introCameraRotationSpeed;
	private float levelRadius;

	private bool introFinished;

	// Use this for initialization
	void Awake ()
	{
		myCamera = GetComponent<Camera>();
		levelArea = GetComponent<LevelArea>();
		levelPlane = new Plane(Vector3.up, Vector3.zero);
	}
	
	void Start()
	{
		var levelDesc = GameManager.Instance == null ? null : GameManager.Instance.currentLevelDescription;
		// Playing a stored level that has cubes starts straight overhead at height 14 and animates
		// to the saved position. Stored vectors and radius are integers scaled by 100, so 350
		// becomes 3.5.
		if(levelDesc != null && levelDesc.cu.Count > 0 && !GameManager.Instance.isLevelCreationMode)
		{
			cameraRotationQuaternion = Quaternion.Euler(cameraRotation);

			transform.position = levelArea.center + Vector3.up * 14;
			transform.rotation = Quaternion.Euler(90, 0, 0);

			cameraTargetPosition = LevelSerializer.ConvertIntVector3ToVector3(levelDesc.p) / 100f;

			levelArea.center = LevelSerializer.ConvertIntVector3ToVector3(levelDesc.c) / 100f;
			levelArea.radius = (float)levelDesc.ra / 100f;

			InitializeLevelIntroCameraRotationSpeed();

			if(SoundManager.Instance != null) SoundManager.Instance.PlayLevelIntro();
		}
		else
		{
			if(GameManager.Instance != null && GameManager.Instance.isLevelCreationMode)
			{
				// In the editor the rotation is final at once, so LateUpdate ends the intro on its
				// first frame; a new level without a description keeps the scene's camera
				// position.
				transform.localRotation = cameraRotationQuaternion = Quaternion.Euler(cameraRotation);

				if(levelDesc == null)
				{
					cameraTargetPosition = transform.position;
				}
				else
				{
					transform.position = cameraTargetPosition = LevelSerializer.ConvertIntVector3ToVector3(levelDesc.p) / 100f;

					levelArea.center = LevelSerializer.ConvertIntVector3ToVector3(levelDesc.c) / 100f;
					levelArea.radius = (float)levelDesc.ra / 100f;
				}
			}
			else
			{
				// Any other case (no GameManager, no description, or a level without cubes) frames
				// the level immediately using CalculateStartPosition.
				transform.localRotation = cameraRotationQuaternion = Quaternion.Euler(cameraRotation);
				transform.position = cameraTargetPosition = CalculateStartPosition();
			}
		}
	}

	void LateUpdate()
	{
		// Move camera
		if(cameraTargetPosition != transform.position)
		{
			// 2 × 5 gives 10 units per second.
			transform.position = Vector3.MoveTowards(transform.position, cameraTargetPosition, 2f * cameraMoveSpeed * Time.deltaTime);
		}

		// Rotate camera if it's the intro or editor camera
		if(transform.rotation != cameraRotationQuaternion)
		{
			// During the intro both speeds are doubled equally, so position and rotation arrive
			// together (see InitializeLevelIntroCameraRotationSpeed).
			transform.localRotation = Quaternion.RotateTowards(transform.rotation, cameraRotationQuaternion, 2f * introCameraRotationSpeed * Time.deltaTime);
		}
		else if(!introFinished)
		{
			// Allow player input to move camera, start the level and start measuring the level time
			InputManager.Instance.AllowInput();

			// Reinitialize variables so the camera can move correctly
			worldFocusPoint = GetLevelPositionFocusingOnViewPort(viewportCenter);
			// Measured from where the intro actually ended so later drags and zooms keep this
			// distance; introFinished makes this block, including enabling input, run only once.
			cameraDistance = (transform.position - worldFocusPoint).magnitude;

			introFinished = true;
		}
	}

	public void MoveCamera(Vector3 screenDeltaPosition)
	{
		// Pixels become viewport fractions: a 108 px drag on a 1080 px wide screen gives 0.1.
		viewportDeltaPosition.x = screenDeltaPosition.x / Screen.width;
		viewportDeltaPosition.y = screenDeltaPosition.y / Screen.height;

		// Subtracting the delta moves the focus opposite to the drag, so the ground follows the
		// finger.
		worldFocusPoint = GetLevelPositionFocusingOnViewPort(viewportCenter - viewportDeltaPosition);

		// Clamp worldFocusPoint inside the level radius
		if(LevelEditorManager.Instance == null) // Normal level, not level creation
		{
			levelRadius = levelArea.radius;
			if((worldFocusPoint - levelArea.center).magnitude > levelRadius)
			{
				// A point outside the circle is pulled back onto its edge along the same direction
				// from the centre.
				worldFocusPoint = levelArea.center + levelRadius * (worldFocusPoint - levelArea.center).normalized;
			}
		}
		else // When creating a level
		{
			// In the editor a fixed square of ±3 on x and z is used instead of the level circle.
			levelRadius = 3;
			worldFocusPoint.x = Mathf.Clamp(worldFocusPoint.x, -levelRadius, levelRadius);
			worldFocusPoint.z = Mathf.Clamp(worldFocusPoint.z, -levelRadius, levelRadius);
		}

		// Position and target are set together so LateUpdate does not animate the jump.
		cameraTargetPosition = transform.position = worldFocusPoint - cameraDistance * transform.forward;
	}

	public void ApplyZoomDelta(float deltaZoom)
	{
		// 0.01f * zoomSpeed
		transform.position -= 0.01f * deltaZoom * transform.forward;
		// Positive deltaZoom moves the camera backward by 0.01 per unit; the new distance is then
		// clamped to [cameraMinDistance, cameraMaxDistance].
		cameraDistance = (transform.position - worldFocusPoint).magnitude;

		// For example, a distance of 13.4 is clamped to 13 and the camera is placed back exactly
		// 13 from the focus point.
		if(cameraDistance > cameraMaxDistance)
		{
			cameraDistance = cameraMaxDistance;
			transform.position = worldFocusPoint - cameraDistance * transform.forward;
		}
		else if(cameraDistance < cameraMinDistance)
		{
			cameraDistance = cameraMinDistance;
			transform.position = worldFocusPoint - cameraDistance * transform.forward;
		}

		cameraTargetPosition = transform.position;

		if(GameManager.Instance != null && GameManager.Instance.isLevelCreationMode)
		{
			// In the editor a zoom marks the created level's basic info as modified so it is
			// saved.
			LevelManager.Instance.levelCreatedByPlayerBasicInfoWasModified = true;
		}
	}

	/// <summary>
	/// Computes the result without moving the camera: the transform is temporarily set to the
	/// configured rotation over the level centre, used for projections, then restored. An
	/// overrideYViewPortMargin of 0 means viewportYMargin is used.
	/// </summary>
	public Vector3 CalculateStartPosition(float overrideYViewPortMargin = 0)
	{
		Vector3 cameraTransPos = transform.position;
		Quaternion cameraRot = transform.localRotation;

		transform.localRotation = Quaternion.Euler(cameraRotation);
		transform.position = levelArea.center - transform.forward * cameraDistance;

		Vector3 cameraStartPosition;

		// Calculate the viewport margins of all the hull points
		Vector2 viewportPointMin = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 viewportPointMax = new Vector2(float.MinValue, float.MinValue);
		// Each hull point is projected to the viewport; the centre of their bounding box becomes
		// the focus point.
		hullPoints = levelArea.GetHullPoints();
		int hullPointsCount = hullPoints.Count;
		for(var i = 0; i < hullPointsCount; i++)
		{
			Vector3 point = hullPoints[i];

			// World to Viewport
			Vector2 viewportPos = myCamera.WorldToViewportPoint(point);

			// Update viewport margins
			viewportPointMin.x = Mathf.Min(viewportPos.x, viewportPointMin.x);
			viewportPointMin.y = Mathf.Min(viewportPos.y, viewportPointMin.y);
			viewportPointMax.x = Mathf.Max(viewportPos.x, viewportPointMax.x);
			viewportPointMax.y = Mathf.Max(viewportPos.y, viewportPointMax.y);
		}

		// Center the camera on the hull points
		Vector2 averageViewportPosition = new Vector2((viewportPointMin.x + viewportPointMax.x) / 2, (viewportPointMin.y + viewportPointMax.y) / 2);
		worldFocusPoint = GetLevelPositionFocusingOnViewPort(averageViewportPosition);
		transform.position = worldFocusPoint - cameraDistance * transform.forward;

		// Check if player is outside the camera viewport margins
		Vector2 playerViewportPosition = myCamera.WorldToViewportPoint(Vector3.zero);
		// The player is taken to sit at the world origin; a nonzero shift means it falls outside
		// the margins.
		Vector2 viewportShift = ViewPortUtils.GetViewportOffsetToSeePlayer(playerViewportPosition, viewportXMargin, overrideYViewPortMargin == 0 ? viewportYMargin : overrideYViewPortMargin);
		if(viewportShift.x != 0 || viewportShift.y != 0) // Update camera position
		{
			// playerMagnitude is the ground distance from the origin after shifting the player's
			// viewport point; averageMagnitude is how far the ground point moves for the same
			// shift from the centre. The centre is shifted by their ratio, e.g. 0.5 / 2 gives a
			// quarter of the shift.
			float playerMagnitude = GetLevelPositionFocusingOnViewPort(playerViewportPosition + viewportShift).magnitude; // Vector3.zero
			float averageMagnitude = (worldFocusPoint - GetLevelPositionFocusingOnViewPort(viewportCenter + viewportShift)).magnitude;
			float proportion = playerMagnitude / averageMagnitude;
			worldFocusPoint = GetLevelPositionFocusingOnViewPort(viewportCenter + proportion * viewportShift);
		}

		cameraStartPosition = worldFocusPoint - cameraDistance * transform.forward;
		transform.position = cameraTransPos;
		transform.localRotation = cameraRot;

		return cameraStartPosition;
	}

	private Vector3 GetLevelPositionFocusingOnViewPort(Vector2 viewPort)
	{
		Ray ray = myCamera.ViewportPointToRay(viewPort);
		float dist;
		// Raycast fails when the ray is parallel to or points away from the plane; the origin is
		// returned then.
		if(levelPlane.Raycast(ray, out dist))
		{
			return ray.GetPoint(dist);
		}
		return Vector3.zero;
	}

	private void InitializeLevelIntroCameraRotationSpeed()
	{
		// Time cameraMoveSpeed = distance / speed
		float cameraTargetDistance = Mathf.Max(0.1f, (transform.position - cameraTargetPosition).magnitude);
		float cameraTime = cameraTargetDistance / cameraMoveSpeed;

		// Angle and speed
		float angle = Quaternion.Angle(transform.localRotation, cameraRotationQuaternion);
		// For example, 10 units away gives 2 s, and a 30° turn gives 15°/s; LateUpdate doubles
		// both, so each finishes in 1 s. Input stays ignored until LateUpdate allows it.
		introCameraRotationSpeed = angle / cameraTime;

		// Disable input until it finishes
		InputManager.Instance.IgnoreInput();
	}
}
