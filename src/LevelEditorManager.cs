/*
 * Applies the selected editor tool to a grid position, placing, converting or deleting cubes,
 * marking the end cube and linking teleporter pairs. It keeps counts of normal cubes, falling
 * cubes and teleporter pairs against fixed caps, plus whether an end cube exists, and shows the
 * remaining allowance in the editor UI after each click. createdCubes is the lookup used to find
 * the cube at a position. A teleporter takes two clicks: the first is held in teleportStart and
 * the second links the pair. ToggleMode switches between editing and testing and copies the mode
 * to InputManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelEditorManager : MonoBehaviour {

    public static LevelEditorManager Instance;

    [HideInInspector] public LevelEditorTool currentTool;

    [SerializeField] private Transform cubesParent;

    /// <summary>
    /// Every cube the editor can find by position. It is seeded with the tagged cube in Awake and
    /// replaced by SetCreatedCubes.
    /// </summary>
    private List<Cube> createdCubes;
    private Cube teleportStart;
    private int teleportersNumber;
    private int cubesNumber;
    private int fallingCubesNumber;
    /// <summary>
    /// Grid bounds in whole units, derived from the grid mesh scale in Awake.
    /// </summary>
    private int maxX, minZ, maxZ;
    [HideInInspector] public bool levelEditMode = true;
    private bool endCubeSet = false;
    private const int MAX_TELEPORTERS = 5;
    private const int MAX_CUBES = 50;
    private const int MAX_FALLING_CUBES = 10;
    private Animator levelEditGridAnimator;

    private void Awake() {

        // Check if it's not getting directly from the level
        if (GameManager.Instance != null && !GameManager.Instance.isLevelCreationMode) { gameObject.SetActive(false); return; }

        Instance = this;
        createdCubes = new List<Cube>();
        createdCubes.Add(GameObject.FindGameObjectWithTag("Cube").GetComponent<Cube>());

        UpdateNumberTexts();

        Transform gridTransform = GetComponentInChildren<MeshRenderer>().transform;
        // For example, a local scale x of 11 gives maxX = 5, so x may range from -5 to 5. With
        // scale y = 13 and grid z = 2, z may range from -4 to 8.
        maxX = Mathf.RoundToInt((gridTransform.localScale.x - 1) / 2);
        maxZ = Mathf.RoundToInt((gridTransform.localScale.y - 1) / 2 + gridTransform.transform.position.z);
        minZ = Mathf.RoundToInt(-(gridTransform.localScale.y - 1) / 2 + gridTransform.transform.position.z);

        levelEditGridAnimator = gridTransform.GetComponent<Animator>();
    }

    /// <summary>
    /// Leaving edit mode drops a pending teleporter start before the level cubes are initialised.
    /// Returning to edit mode retries the level and hides the instruction canvas. The grid is
    /// animated hidden while testing.
    /// </summary>
    public void ToggleMode() {
        levelEditMode = !levelEditMode;
        if (!levelEditMode) {
            ClearTeleportStart();
            LevelManager.Instance.InitializeAllLevelCubesArray(false);
        } else {
            LevelManager.Instance.RetryLevel();
            LevelManager.Instance.HideOpenInstructionsCanvas();
        }
        levelEditGridAnimator.SetBool("Hidden", !levelEditMode);
        InputManager.Instance.levelEditMode = levelEditMode;
    }

    /// <summary>
    /// Picking any tool other than Teleport abandons a half-placed teleporter.
    /// </summary>
    public void SetCurrentTool(LevelEditorTool tool) {
        currentTool = tool;
        if (currentTool != LevelEditorTool.Teleport) {
            ClearTeleportStart();
        }
    }

    /// <summary>
    /// Each branch updates the counts first, then calls LevelWasModified only when something
    /// actually changed, and the UI totals are refreshed at the end.
    /// </summary>
    public void ClickInLevel(Vector3 position) {
        
        // Click is outside of level
        if (Mathf.Abs(position.x) > maxX || position.z > maxZ || position.z < minZ ) { return; }


        // Check if the target Cube exists before executing each case method
        Cube cube = GetCubeAtPosition(position);
        if (cube != null) {
            // The start cube is never edited by any tool.
            if (cube.isStart) { return; }  // Player can't interact with the start cube
        }

        switch (currentTool) {
            case LevelEditorTool.DefaultCube:
                // At the cap this also blocks converting falling or end cubes. An existing normal
                // cube is left as is.
                if (cubesNumber >= MAX_CUBES) { return; }
                if (cube == null) {
                    Cube newCube = LevelManager.Instance.GetNewCube();
                    newCube.transform.SetParent(cubesParent);
                    newCube.transform.position = position;
                    newCube.Initialize();
                    createdCubes.Add(newCube);
                    cubesNumber++;
                    LevelWasModified();
                } else if (cube.falls) {
                    cube.ToggleFalls();
                    cubesNumber++;
                    fallingCubesNumber--;
                    LevelWasModified();
                } else if (cube.isEnd) {
                    cube.Initialize();
                    cubesNumber++;
                    endCubeSet = false;
                    LevelWasModified();
                }
                break;

            case LevelEditorTool.FallingCube:
                if (fallingCubesNumber >= MAX_FALLING_CUBES) { return; }
                if (cube == null) {
                    Cube newCube = LevelManager.Instance.GetNewCube();
                    newCube.transform.SetParent(cubesParent);
                    newCube.transform.position = position;
                    newCube.Initialize();
                    newCube.ToggleFalls();
                    createdCubes.Add(newCube);
                    fallingCubesNumber++;
                    LevelWasModified();
                } else if (!cube.falls) {
                    if (cube.isEnd) {
                        cube.Initialize();
                        endCubeSet = false;
                    } else {
                        // Converting a normal cube to a falling one moves one from the normal
                        // count to the falling count. An end cube was not counted, so it only adds
                        // a falling cube.
                        cubesNumber--;
                    }
                    cube.ToggleFalls();
                    fallingCubesNumber++;
                    LevelWasModified();
                }
                break;
            
            case LevelEditorTool.EndCube:

                if (cube == null) {

                    // With an end cube already set, one more normal cube is counted
                    if (endCubeSet) {
                        if (cubesNumber >= MAX_CUBES) { return; }
                        cubesNumber++;
                    }

                    Cube newCube = LevelManager.Instance.GetNewCube();
                    newCube.transform.SetParent(cubesParent);
                    newCube.transform.position = position;
                    newCube.Initialize();
                    newCube.SetIsEnd(true);
                    createdCubes.Add(newCube);
                    endCubeSet = true;
                    LevelWasModified();
                } else {
                    if (!cube.isEnd) {

                        // Turning a falling cube into the end while another end exists adds a
                        // normal cube, so it is refused at the cap.
                        if (endCubeSet && cube.falls) {
                            if (cubesNumber >= MAX_CUBES) { return; } // Prevent from overcounting cubes
                        }

                        // This doesn't stack if the player moves the end cube, it just removes from respectively count
                        if (!endCubeSet) {
                            if (cube.falls) {
                                fallingCubesNumber--;
                            } else {
                                cubesNumber--;
                            }
                        } else {  // An end cube is being moved
                            if (endCubeSet && cube.falls) {  // This was a falling cube and now is a normal cube
                                fallingCubesNumber--;
                                cubesNumber++;
                            }
                        }

                        // The new end cube loses any teleporter link, which frees a pair slot, or
                        // any instruction.
                        Instruction instruction = cube.instruction;
                        if (instruction.teleportDestination != null) {
                            DeleteTeleporter(instruction);
                        } else if (instruction.instruction != CubeInstruction.None) {
                            instruction.RemoveInstruction();
                        }
                        if (cube.falls) {
                            cube.ToggleFalls();
                        }
                        cube.SetIsEnd(true);
                        endCubeSet = true;
                        LevelWasModified();
                    }
                }
                break;

            case LevelEditorTool.Teleport:
                if (cube != null) {
                    if (!cube.isEnd) {
                        Instruction instruction = cube.instruction;
                        // The first click marks the start. It first breaks any link the cube
                        // already has, which frees a slot, and is only kept if fewer than five
                        // pairs exist.
                        if (teleportStart == null) {
                            if (instruction.teleportDestination != null) {
                                DeleteTeleporter(instruction);
                                LevelWasModified();
                            }
                            if (teleportersNumber < MAX_TELEPORTERS) {
                                instruction.ShowTeleportSprite();
                                teleportStart = cube;
                            }
                        } else {
                            // Clicking the marked cube again cancels the pending pair.
                            if (cube == teleportStart) {
                                ClearTeleportStart();
                            } else {
                                if (teleportersNumber < MAX_TELEPORTERS) {
                                    if (instruction.teleportDestination != null) {
                                        DeleteTeleporter(instruction);
                                    }
                                    // Both ends share one colour taken from the colorizer and
                                    // point at each other.
                                    Color availableColor = TeleportsColorizer.Instance.GetAvailableColor();
                                    instruction.ShowTeleportSprite();
                                    instruction.teleportDestination = teleportStart;
                                    instruction.SetTeleportColor(availableColor);
                                    teleportStart.instruction.teleportDestination = cube;
                                    teleportStart.instruction.SetTeleportColor(availableColor);
                                    teleportersNumber++;
                                    teleportStart = null;
                                    LevelWasModified();
                                }
                            }
                        }
                    }
                }
                break;

            case LevelEditorTool.Delete:
                if (cube != null) {
                    // Removing from the list first means later lookups cannot return the destroyed
                    // cube. Its teleporter partner is unlinked before destruction.
                    createdCubes.Remove(cube);
                    Instruction instruction = cube.instruction;
                    if (instruction.teleportDestination != null) {
                        DeleteTeleporter(instruction);
                    }
                    if (cube.isEnd) {
                        endCubeSet = false;
                    } else {
                        if (cube.falls) {
                            fallingCubesNumber--;
                        } else {
                            cubesNumber--;
                        }
                    }
                    Destroy(cube.gameObject);
                    LevelWasModified();
                }
                break;

            default:
                break;
        }

        UpdateNumberTexts();
    }

    /// <summary>
    /// Restores saved counts, for example when a level is loaded, and refreshes the UI.
    /// </summary>
    public void SetLevelElementsNumber(int cubesNumber, int fallingCubesNumber, int teleportersNumber) {
        this.cubesNumber = cubesNumber;
        this.fallingCubesNumber = fallingCubesNumber;
        this.teleportersNumber = teleportersNumber;
        UpdateNumberTexts();
    }

    public void SetCreatedCubes(Cube[] allCubes) {
        createdCubes = new List<Cube>();
        foreach (Cube cube in allCubes) {
            createdCubes.Add(cube);
        }
        // endCubeSet is recomputed from the given cubes rather than kept from before.
        endCubeSet = createdCubes.Exists(cube => cube.isEnd);
    }

    /// <summary>
    /// The colour is read before the links are cleared, and the partner is cleared through the
    /// destination reference before this side loses it.
    /// </summary>
    private void DeleteTeleporter(Instruction cubeInstruction) {
        TeleportsColorizer.Instance.RestoreColor(cubeInstruction.GetTeleportColor());
        cubeInstruction.teleportDestination.instruction.RemoveTeleportDestination();
        cubeInstruction.RemoveTeleportDestination();
        teleportersNumber--;
    }

    private Cube GetCubeAtPosition(Vector3 position) {
        // Linear search by position. The first match in list order is returned, and null is
        // returned for an empty cell.
        foreach (Cube cube in createdCubes) {
            if (cube.transform.position == position) {
                return cube;
            }
        }
        return null;
    }
    /// <summary>
    /// Any edit invalidates the known solution and marks the level modified. Sound plays only when
    /// a SoundManager exists.
    /// </summary>
    private void LevelWasModified() {
        LevelManager.Instance.levelCreatedByPlayerHasASolution = false;
        LevelManager.Instance.levelCreatedByPlayerWasModified = true;
        LevelUIManager.Instance.LevelLostItsSolution();
        if (SoundManager.Instance != null) {
            SoundManager.Instance.PlayLevelCreation();
        }
    }

    private void ClearTeleportStart() {
        if (teleportStart != null) {
            // Removes the pending marker from the start cube, and leaves no half-linked state
            // behind.
            teleportStart.instruction.RemoveTeleportDestination();
            teleportStart = null;
        }
    }

    private void UpdateNumberTexts() {
        // Shows what remains rather than what is used. For example, 3 pairs placed shows 2
        // teleporters left.
        LevelEditorUIManager.Instance.UpdateTeleportersNumberText(MAX_TELEPORTERS - teleportersNumber);
        LevelEditorUIManager.Instance.UpdateCubesNumberText(MAX_CUBES - cubesNumber);
        LevelEditorUIManager.Instance.UpdateFallingCubesNumberText(MAX_FALLING_CUBES - fallingCubesNumber);
    }
}
