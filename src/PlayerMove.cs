/*
 * Drives the player across the grid one cube at a time. It slides the horizontal position toward a
 * destination, and on arrival reads the cube underneath to decide whether to fall, finish,
 * teleport or turn and jump again. PlayerJump supplies the height while this component keeps x and
 * z, and every reached position is recorded in PlayerRewind's path. Setting moveSpeed to 0 freezes
 * the walk, which is how reaching the end, falling, teleporting and rewinding pause it.
 * Teleporting and falling continue through delayed Invoke calls that Reset cancels.
 */
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    [SerializeField]
    private Animator playerModelAnim;
    [HideInInspector]
    public float moveSpeed;

    /// <summary>
    /// The same component records the path and starts a rewind.
    /// </summary>
    private PlayerRewind playerPath;
    private PlayerJump playerJump;
    private Vector3 currentHorizontalPosition;
    private Vector3 horizontalDestination;
    private Vector3 modelDefaultPosition;
    private ParticleSystem splashParticles;
    private Cube currentCube;
    /// <summary>
    /// While true, Update only sinks the model and skips movement.
    /// </summary>
    private bool fall;

    void Awake()
    {
        playerPath = GetComponent<PlayerRewind>();
        playerJump = GetComponent<PlayerJump>();
        splashParticles = GetComponentInChildren<ParticleSystem>(true);
        modelDefaultPosition = playerModelAnim.transform.localPosition;
        // Needs playerPath, so it runs after the GetComponent calls.
        InitializeDestination();
    }

    void Update()
    {
        if (fall)
        {
            // Sinks at 3 units per second until StopFall clears the flag one second after Fall.
            playerModelAnim.transform.position -= Vector3.up * 3 * Time.deltaTime;
            return;
        }
        if (moveSpeed == 0)
        {
            return;
        }
        if (!IsAtDestination())
        {
            currentHorizontalPosition = Vector3.MoveTowards(currentHorizontalPosition, horizontalDestination, moveSpeed * Time.deltaTime);
            // Keeps the current height, which PlayerJump sets, and replaces only x and z.
            transform.position = currentHorizontalPosition + transform.position.y * Vector3.up;
        }
        else
        {
            // Each reached cube position is appended to the path before its instruction is
            // applied.
            playerPath.AddPointToPath(currentHorizontalPosition);
            currentCube = LevelManager.Instance.GetCubeAtPosition(currentHorizontalPosition);
            if (currentCube == null || currentCube.underWater)
            {
                // player fell, end level badly
                Fall();
            }
            else
            {
                if (currentCube.isEnd)
                {
                    LevelManager.Instance.ArrivedAtLevelEnd();
                    playerModelAnim.speed = 1;
                    moveSpeed = 0;
                    return;
                }
                else if (currentCube.instruction.teleportDestination != null) // the player entered a teleporter
                {
                    currentCube.SteppedOn(true);
                    StartTeleport();
                }
                else
                {
                    currentCube.SteppedOn(true);
                    // follow cube instruction
                    switch (currentCube.instruction.instruction)
                    {
                        case CubeInstruction.None:
                            // Destinations are one unit along the facing, or two for Jump, and the
                            // jump duration set by PlayerJump matches the travel time at
                            // moveSpeed.
                            horizontalDestination = currentHorizontalPosition + transform.forward;
                            playerJump.Jump(moveSpeed, true);
                            break;
                        case CubeInstruction.Up:
                            // Up, Down, Right and Left set an absolute facing of 0, 180, 90 and
                            // -90 degrees around y, while Uturn turns relative to the current
                            // facing.
                            transform.localRotation = Quaternion.identity;
                            horizontalDestination = currentHorizontalPosition + transform.forward;
                            playerJump.Jump(moveSpeed, true);
                            break;
                        case CubeInstruction.Down:
                            transform.localRotation = Quaternion.Euler(0, 180, 0);
                            horizontalDestination = currentHorizontalPosition + transform.forward;
                            playerJump.Jump(moveSpeed, true);
                            break;
                        case CubeInstruction.Right:
                            transform.localRotation = Quaternion.Euler(0, 90, 0);
                            horizontalDestination = currentHorizontalPosition + transform.forward;
                            playerJump.Jump(moveSpeed, true);
                            break;
                        case CubeInstruction.Left:
                            transform.localRotation = Quaternion.Euler(0, -90, 0);
                            horizontalDestination = currentHorizontalPosition + transform.forward;
                            playerJump.Jump(moveSpeed, true);
                            break;
                        case CubeInstruction.Jump:
                            horizontalDestination = currentHorizontalPosition + 2 * transform.forward;
                            playerJump.Jump(moveSpeed, false);
                            break;
                        case CubeInstruction.Uturn:
                            transform.localRotation = transform.localRotation * Quaternion.Euler(0, -180, 0);
                            horizontalDestination = currentHorizontalPosition + transform.forward;
                            playerJump.Jump(moveSpeed, true);
                            break;
                        case CubeInstruction.Rewind:
                            // Stopping first keeps Update from moving again while PlayerRewind
                            // replays the path.
                            moveSpeed = 0;
                            playerPath.Rewind();
                            break;
                    }
                }
            }
        }
    }

    public void Reset()
    {
        playerPath.Reset();
        playerJump.Reset();
        playerModelAnim.transform.localPosition = modelDefaultPosition;
        playerModelAnim.speed = 1;
        splashParticles.gameObject.SetActive(false);
        fall = false;
        moveSpeed = 0;
        // Position and rotation return to the origin before InitializeDestination reads them.
        transform.position = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        InitializeDestination();
        // Cancels any pending Teleport, EndTeleport or StopFall call.
        CancelInvoke();
    }

    public void InitializeDestination()
    {
        currentHorizontalPosition = transform.position;
        // The first destination is one unit ahead along the current facing.
        horizontalDestination = currentHorizontalPosition + transform.forward;
        playerPath.AddPointToPath(currentHorizontalPosition);
    }

    public void Fall()
    {
		LevelUIManager.Instance.OutOfLevel();
		fall = true;
		playerModelAnim.speed = 1.5f;
		playerModelAnim.SetTrigger("ShortJump");
        moveSpeed = 0;
        splashParticles.gameObject.SetActive(true);
        ParticleSystem.MainModule module = splashParticles.main;
        module.simulationSpeed = 1.5f;
        // After one second StopFall ends the sinking; moveSpeed stays 0, so the player does not
        // move again.
        Invoke("StopFall", 1f);

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayInWaterSound();
		}
	}

	public void StartTeleport()
    {
        moveSpeed = 0;
        // The body moves after about 0.167 s while the shrink animation plays, and EndTeleport
        // follows after the same delay.
        Invoke("Teleport", 5f / 30);
        playerModelAnim.SetTrigger("Shrink");

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayTeleportSound(true);
		}

	}

    private void Teleport()
    {
        transform.position = currentCube.instruction.teleportDestination.transform.position;
        // Records the arrival position in the path and sets the next destination from it, keeping
        // the facing the player had when entering.
        InitializeDestination();
        Invoke("EndTeleport", 5f / 30);

		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayTeleportSound(false);
		}
	}

    private void EndTeleport()
    {
        // An underwater destination makes the player fall instead of continuing.
        if (currentCube.instruction.teleportDestination.underWater)
        {
            Fall();
            return;
        }
        currentCube.instruction.teleportDestination.SteppedOn(true);
        // Leaves the destination at 1.5 times the level's player speed.
        moveSpeed = LevelManager.Instance.playerSpeed * 1.5f;
        playerJump.Jump(moveSpeed, true);
    }

    private bool IsAtDestination()
    {
        // Vector3 equality in Unity is approximate, and MoveTowards lands exactly on the target,
        // so arrival is detected on the frame it is reached.
        return currentHorizontalPosition == horizontalDestination;
    }

    private void StopFall()
    {
        fall = false;
    }
}
