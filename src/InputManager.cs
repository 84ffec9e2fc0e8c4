/*
 * Turns mouse and touch input into camera panning with coasting, pinch zoom, taps on level cells,
 * dragging water lilies in the editor, and drawn cube instructions during play. Update runs a
 * per-frame state machine: a button press calls RestartTouchValues to snapshot the start position
 * and what lies under it, drags then choose among drawing, lily moving or camera panning, and
 * release decides between a tap, coasting or trimming the trail. The flags set during a drag
 * persist until the next press, so release handling and analytics can read them. Other scripts
 * pause and resume it through IgnoreInput and AllowInput.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Exposed as a static Instance that is set in Awake, so LevelEditorManager can toggle
/// levelEditMode on it.
/// </summary>
public class InputManager : MonoBehaviour {

    public static InputManager Instance;

    [SerializeField] private TrailRenderer drawTrajectoryTrail;

    /// <summary>
    /// Horizontal ground plane at y = 0 that screen rays are intersected with to find level
    /// positions.
    /// </summary>
    private Plane plane;
	private Vector3 previousMousePosition;
    private Vector3 startMousePosition;
    private Vector3 newMousePosition;
    private Vector3 mouseMovement;

    private Vector3 clickPositionInTheLevel;
    private Vector3 oldClickPositionInTheLevel;
    private Vector3 clickPositionInTheLevelRaw;
    private Vector3 oldClickPositionInTheLevelRaw;
    private Vector3 mouseDragDirection;
    private Vector3 clickDelta;

    /// <summary>
    /// Drag threshold in pixels, set to 1% of the screen width. For example, a screen 1080 pixels
    /// wide gives 10.8.
    /// </summary>
    private float minMouseMovement;
    private float timeAtButtonUp;

    /// <summary>
    /// Trail lifetime from the inspector, kept so the lifetime can be restored after a release
    /// shortens it.
    /// </summary>
    private float trailDuration;
    private float trailStartTime;

    private CameraController cameraController;
    private bool cameraMoved;
    private bool doubleTouch;
    private bool noTouch;
    private bool playerDrawTrajectory;
    private bool movingWaterLily;
    private bool mouseClickedOnUiElement;
    /// <summary>
    /// Starts true and is cleared in Awake only when a GameManager exists and is not in level
    /// creation mode.
    /// </summary>
    [HideInInspector] public bool levelEditMode = true;
    private bool noInputAllowed;
    private bool drawInstruction;
    private bool drawRemoveInstruction;
    private bool drawInstructionShortSwipe;
    private bool drawPath;

    private Cube cubeUnderMouse;
    private Cube firstCubeUnderMouse;

    private GameObject waterLilyClicked;


    private void Awake () {
        Instance = this;
		plane = new Plane(Vector3.up, Vector3.zero);
        cameraController = Camera.main.GetComponent<CameraController>();
        // Also compared against mouseMovement.sqrMagnitude for coasting, so there the speed must
        // exceed the square root. At 1080 pixels wide that is about 3.3 pixels per frame.
        minMouseMovement = 0.01f * Screen.width;
        trailDuration = drawTrajectoryTrail.time;

        // Check if it's not getting directly from the level
        if (GameManager.Instance != null && !GameManager.Instance.isLevelCreationMode) {
            levelEditMode = false;
        }
	}

	private void Update () {

        // Mouse click when UI element is selected
        if (EventSystem.current.currentSelectedGameObject != null) {
			mouseClickedOnUiElement = true;
            return;
        }

        // Input is ignored
        if (noInputAllowed) { 
            return;
        }

        // Reports at most one analytics event per release, in this priority order, using flags
        // that are still set from the drag that just ended.
        if (Input.GetMouseButtonUp(0)) {
            if (drawPath) { Fabric.Answers.Answers.LogCustom("Set Instruction", new System.Collections.Generic.Dictionary<string, object> {
                    { "Method", "Draw: Path" }
                });
            }
            else if (drawRemoveInstruction) { Fabric.Answers.Answers.LogCustom("Set Instruction", new System.Collections.Generic.Dictionary<string, object> {
                    { "Method", "Draw: Instruction erased" }
                });
            }
            else if (drawInstruction) { Fabric.Answers.Answers.LogCustom("Set Instruction", new System.Collections.Generic.Dictionary<string, object> {
                    { "Method", "Draw: One Instruction" }
                });
            }
            else if (drawInstructionShortSwipe) { Fabric.Answers.Answers.LogCustom("Set Instruction", new System.Collections.Generic.Dictionary<string, object> {
                    { "Method", "Draw: One Instruction (short)" }
                });
            }
        }

        // A UI element is selected and the player clicks
        if (Input.GetMouseButton(0) && mouseClickedOnUiElement) {
            mouseClickedOnUiElement = false;
            RestartTouchValues();
            return;
        }


        // Decreased camera movement
        if (!Input.GetMouseButton(0) && mouseMovement.sqrMagnitude > minMouseMovement) {
            // Coasting slows with time since release. For example, 1.718 s after release the
            // divisor is 1 + 0.25·ln(2.718) = 1.25 per frame, and coasting stops once sqrMagnitude
            // falls to the threshold.
            mouseMovement /= 1 + 0.25f * Mathf.Log(1 + Time.time - timeAtButtonUp);
            cameraController.MoveCamera(mouseMovement);
            return;
        } 
		
        
        // Double touch zoom
        if (Input.touchCount == 2) {
            mouseMovement = Vector3.zero;
            doubleTouch = true;
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Positive when the fingers move closer. For example, a previous spread of 200 and a
            // current spread of 150 pass 50 to ApplyZoomDelta.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
            cameraController.ApplyZoomDelta(deltaMagnitudeDiff);
        } 


        // Touch started
        else if (Input.GetMouseButtonDown(0) && !doubleTouch) {
            RestartTouchValues();
        } 

        else if (Input.GetMouseButtonUp(0) && !doubleTouch) {
			// Level editor: Move water lily removing finger without moving it slightly before is not considered a click
			if (!cameraMoved && !playerDrawTrajectory && !drawInstructionShortSwipe && !movingWaterLily) {
                // Taps only reach LevelManager before the level starts running.
                if (!LevelManager.Instance.levelStarted) {
                    clickPositionInTheLevel = GetLevelPositionUnderMouse();
                    if (clickPositionInTheLevel != Vector3.one) {
                        LevelManager.Instance.ClickInLevel(clickPositionInTheLevel);
                    }
                }
            }
			
			// When click stops, camera keeps moving for a while
			else if (cameraMoved) {
                timeAtButtonUp = Time.time;
            } 

            // Hide trajectory after specified time depending on when the click was released
            else if (playerDrawTrajectory) {
				// For example, with a trail time of 1 s and a drag lasting 0.3 s, the time is cut
				// to 0.3 so the trail fades out sooner.
				float timeSinceTrailStart = Time.time - trailStartTime;
				if (timeSinceTrailStart < drawTrajectoryTrail.time) { drawTrajectoryTrail.time = timeSinceTrailStart; }
			}			
		}
		
        // Click and drag
        else if (Input.GetMouseButton(0)) {  			

			newMousePosition = Input.mousePosition;

            // Filter stationary dragging
            if (newMousePosition != previousMousePosition) {

                // Already dragging or moved far enough
                if (cameraMoved || playerDrawTrajectory || waterLilyClicked || (newMousePosition - startMousePosition).magnitude > minMouseMovement) {
				
                    // After a pinch, re-anchors to the current finger so the jump from two fingers
                    // to one is not applied as movement.
                    if (doubleTouch) {
                        RestartTouchValues();
                    }

                    // Drawing needs a cube under the initial press, or a drawing already in
                    // progress, in play mode before the level starts.
                    if ((cubeUnderMouse != null || playerDrawTrajectory) && !LevelManager.Instance.levelStarted && !levelEditMode) {
                        DrawTrajectory();
                    } 

                    // Move water lily
                    else if (waterLilyClicked != null) {
                        Vector3 newClickPositionInTheLevel = GetLevelPositionUnderMouse(raw: true);  // gets the position where the mouse is already dragging
                        // Moves the lily by the raw delta between frames, so it keeps its offset
                        // from the finger instead of snapping to it.
                        waterLilyClicked.transform.position += (newClickPositionInTheLevel - clickPositionInTheLevel);
                        clickPositionInTheLevel = newClickPositionInTheLevel;
                        movingWaterLily = true;
                        LevelManager.Instance.levelCreatedByPlayerBasicInfoWasModified = true;
                    } 
					
					else {
						// Calculate mouse movement and move camera
						mouseMovement = (newMousePosition - previousMousePosition);
						cameraController.MoveCamera(mouseMovement);
						cameraMoved = true;
					}
                } 
                previousMousePosition = newMousePosition;
            } 
			
			// Stationary dragging: Continue camera movement
			else {
				// Keeps a small nonzero movement while the pointer is held still. Its sqrMagnitude
				// is 3, which is below the coasting threshold on screens wider than 300 pixels.
				mouseMovement = Vector3.one;
			}
        }
    }

    /// <summary>
    /// Re-anchors the start and previous positions, so the first drag after input resumes does not
    /// see a jump.
    /// </summary>
    public void AllowInput() {
        noInputAllowed = false;
        startMousePosition = previousMousePosition = Input.mousePosition;
    }

    public void IgnoreInput() {
        noInputAllowed = true;
    }

    /// <summary>
    /// Returns the ray hit on the y = 0 plane. Unless raw is true, it is rounded to whole grid
    /// units. Vector3.zero is returned when the ray misses the plane.
    /// </summary>
    private Vector3 GetLevelPositionUnderMouse(bool raw = false) {
        Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
        float position;
        if (plane.Raycast(ray, out position)) {
            Vector3 point = ray.GetPoint(position);
            if (raw) { return new Vector3(point.x, point.y, point.z); } // using clean positions for more responsiveness
            return new Vector3(Mathf.Round(point.x), Mathf.Round(point.y), Mathf.Round(point.z));  // rounding positions to set on levels
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Called on each new press and whenever a gesture has to start over. It resets all drag state
    /// and records what lies under the pointer.
    /// </summary>
    private void RestartTouchValues() {
        previousMousePosition = startMousePosition = Input.mousePosition;
        cameraMoved = false;
        doubleTouch = false;
        mouseMovement = Vector3.zero;
        waterLilyClicked = null;
        cubeUnderMouse = null;
        // Get the position of the mouse in the level
        clickPositionInTheLevel = oldClickPositionInTheLevelRaw = GetLevelPositionUnderMouse(raw: true);

        // In play mode it rounds x and z to find the pressed cube, and also remembers it as
        // firstCubeUnderMouse for short swipes. In edit mode it picks a lily within range,
        // checking the large lily first.
        if (clickPositionInTheLevel != Vector3.zero) {
            if (!levelEditMode) {
                clickPositionInTheLevel.x = Mathf.Round(clickPositionInTheLevel.x);
                clickPositionInTheLevel.z = Mathf.Round(clickPositionInTheLevel.z);
                cubeUnderMouse = firstCubeUnderMouse = LevelManager.Instance.GetCubeAtPosition(clickPositionInTheLevel);
            } else {
                if ((LevelManager.Instance.waterLilyLarge.transform.position - clickPositionInTheLevel).sqrMagnitude < 0.5f) {
                    waterLilyClicked = LevelManager.Instance.waterLilyLarge;
                } else if ((LevelManager.Instance.waterLilyLittle.transform.position - clickPositionInTheLevel).sqrMagnitude < 0.4f) {
                    waterLilyClicked = LevelManager.Instance.waterLilyLittle;
                }
            }
        }

        playerDrawTrajectory = false;
        movingWaterLily = false;
        drawTrajectoryTrail.Clear();
        // Restores the lifetime that a previous release may have shortened.
        drawTrajectoryTrail.time = trailDuration;
		trailStartTime = Time.time;
        mouseDragDirection = Vector3.zero;
        drawInstruction = false;
        drawInstructionShortSwipe = false;
        drawRemoveInstruction = false;
        drawPath = false;

        // Hides the ad message only when a level UI is present.
        if (LevelUIManager.Instance != null) LevelUIManager.Instance.HideWatchAdMessage();  // The main menu has no level UI
    }

    /// <summary>
    /// Called each drag frame while drawing. It compares the newly rounded cell with the previous
    /// one and with cubeUnderMouse, and sets or removes instructions on the cube being left.
    /// </summary>
    private void DrawTrajectory() {

        oldClickPositionInTheLevel = clickPositionInTheLevel;
        clickPositionInTheLevelRaw = GetLevelPositionUnderMouse(raw: true);
        clickPositionInTheLevel.x = Mathf.Round(clickPositionInTheLevelRaw.x);
        clickPositionInTheLevel.z = Mathf.Round(clickPositionInTheLevelRaw.z);
        
        if (cubeUnderMouse != null) {
            if (clickPositionInTheLevel != oldClickPositionInTheLevel) {
                // Limit the soft orange trail to the neighbor cubes, so to not count diagonal cubes when they can be skipped (can draw over them)
                if (clickPositionInTheLevel != cubeUnderMouse.transform.position) {
                    // Only orthogonal neighbours qualify. For example, a step of (1,0,0) has
                    // sqrMagnitude 1, while a diagonal (1,0,1) has 2 and is skipped.
                    if ((clickPositionInTheLevel - cubeUnderMouse.transform.position).sqrMagnitude <= 1f) { // Grid cells are 1x1 in size
                        playerDrawTrajectory = true;  // Draw a trajectory instead of moving the camera
                        LevelManager.Instance.ClickInLevel(Vector3.one);  // Close open instructions canvas
                        if (mouseDragDirection == Vector3.zero) {
                            mouseDragDirection = clickPositionInTheLevel - cubeUnderMouse.transform.position;
                            if (cubeUnderMouse.CanSetInstruction()) {
                                cubeUnderMouse.instruction.SetInstruction(GetInstructionFromDragDirection(mouseDragDirection), true);
                                drawInstruction = true;
                            }
                        } else {
                            Vector3 newMouseDragDirection = clickPositionInTheLevel - cubeUnderMouse.transform.position;
                            if (cubeUnderMouse.CanSetInstruction()) {
                                // A zero or negative dot product means a turn or a reversal. For
                                // example, moving from (1,0,0) to (0,0,1) gives 0, so Up is set.
                                // Continuing straight removes an existing instruction.
                                if (Vector3.Dot(newMouseDragDirection, mouseDragDirection) <= 0.00001f) {
                                    drawPath = true;
                                    cubeUnderMouse.instruction.SetInstruction(GetInstructionFromDragDirection(newMouseDragDirection), true);  // Direction changed
                                } else if (cubeUnderMouse.instruction.instruction != CubeInstruction.None) {  // Same direction
                                    drawRemoveInstruction = true;
                                    cubeUnderMouse.instruction.RemoveInstruction();
                                }
                            }
                            mouseDragDirection = newMouseDragDirection;
                        }
                    }
                }
            } 

            // Same cube block: small back and forth movements will set instructions
            else {
                if (cubeUnderMouse == firstCubeUnderMouse) {
                    // Measured from the last point where an instruction was set, because the
                    // anchor is moved at 305, so each further quarter-cell swipe can set a new
                    // direction.
                    clickDelta = clickPositionInTheLevelRaw - oldClickPositionInTheLevelRaw;
                    if (Mathf.Abs(clickDelta.x) >= .25f || Mathf.Abs(clickDelta.z) >= .25f) {
                        if (cubeUnderMouse.CanSetInstruction()) {
                            LevelManager.Instance.ClickInLevel(Vector3.one);  // Close open instructions canvas
                            cubeUnderMouse.instruction.SetInstruction(GetInstructionFromDragDirection(clickDelta), true);
                            oldClickPositionInTheLevelRaw = clickPositionInTheLevelRaw;
                            drawInstructionShortSwipe = true;
                        }
                    }
                }
            }
        }

        drawTrajectoryTrail.transform.position = clickPositionInTheLevelRaw;
        // cubeUnderMouse advances to the newly entered cell only after the step has been applied
        // to the previous cube.
        if (clickPositionInTheLevel != oldClickPositionInTheLevel) {
            cubeUnderMouse = LevelManager.Instance.GetCubeAtPosition(clickPositionInTheLevel);
            if (cubeUnderMouse == null) {
                mouseDragDirection = Vector3.zero;  // Reset direction when the drag doesn't reach any cube
            }
        }
    }

    /// <summary>
    /// The larger axis wins, and a tie goes to the horizontal axis. For example, (0.3,0,-0.3) gives
    /// Right and (0,0,0) gives Left.
    /// </summary>
    private CubeInstruction GetInstructionFromDragDirection(Vector3 dragDirection) {

        if (Mathf.Abs(dragDirection.x) >= Mathf.Abs(dragDirection.z)) {
            if (dragDirection.x > 0) {
                return CubeInstruction.Right;
            } else {
                return CubeInstruction.Left;
            }
        }
        else {
            if (dragDirection.z > 0) {
                return CubeInstruction.Up;
            } else {
                return CubeInstruction.Down;
            }
        }
    }

}
