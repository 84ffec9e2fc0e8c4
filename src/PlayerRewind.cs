/*
 * Records the player's visited positions and plays them back in reverse. AddPointToPath appends
 * points. Rewind shows a UI error when there are fewer than four points. RewindCo steps the
 * transform back through the last points, then jumps onto the cube found there, or falls if that
 * cube is under water. currentlyRewinding is true while the coroutine runs, and Reset stops it and
 * empties the path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerRewind : MonoBehaviour 
{
	[HideInInspector]
    public bool currentlyRewinding;

	private List<Vector3> path = new List<Vector3>();

	void OnEnable()
	{
		currentlyRewinding = false;
	}

	public void AddPointToPath(Vector3 point)
	{
		path.Add(point);
	}

	public void Reset()
	{
		StopAllCoroutines();
		currentlyRewinding = false;
		path.Clear();
	}

    public void Rewind()
    {
		// Four points are needed because RewindCo reads path[Count - 4].
		if(path.Count < 4)
		{
			LevelUIManager.Instance.RewindError();
			return;
		}

		StartCoroutine(RewindCo());			
    }

    private IEnumerator RewindCo()
    {
        currentlyRewinding = true;

        int index = path.Count - 1;     

		// The destination is four points back. The newest point is dropped without moving, and
		// each of the next three moves the player one step back. With 6 points, for example, the
		// player ends at path[2] and the path keeps 2 entries.
		Cube destinationCube = LevelManager.Instance.GetCubeAtPosition(path[index - 3]);

		Instruction cubeInstruction = destinationCube.instruction;
		// The instruction is hidden during playback unless it is a Jump with no teleport
		// destination; the same test restores it after landing.
		if(cubeInstruction.instruction != CubeInstruction.Jump || cubeInstruction.teleportDestination != null)
		{
			cubeInstruction.ShowInstruction(false);
		}

		yield return new WaitForSeconds(0.13333334f);

		path.RemoveAt(index);
		index -= 1;

		Vector3 previousPosition = path[index];
		transform.position = previousPosition;
		path.RemoveAt(index);

		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayRewindSound();
		}
		yield return new WaitForSeconds(0.13333334f);

		index -= 1;

		previousPosition = path[index];
		transform.position = previousPosition;
		path.RemoveAt(index);

		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayRewindSound();
		}
		yield return new WaitForSeconds(0.13333334f);

		index -= 1;

		previousPosition = path[index];
		transform.position = previousPosition;
		path.RemoveAt(index);

		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayRewindSound();
		}
		yield return new WaitForSeconds(0.13333334f);

		GetComponent<PlayerMove>().InitializeDestination();

		if(!destinationCube.underWater)
		{
			float playerSpeed = LevelManager.Instance.playerSpeed * 1.5f;
			GetComponent<PlayerMove>().moveSpeed = playerSpeed;
			GetComponent<PlayerJump>().Jump(playerSpeed, true);

			// Waits before showing the instruction again; a playerSpeed of 2 becomes 3, giving a
			// wait of about 0.17 s.
			yield return new WaitForSeconds(0.5f / playerSpeed);
			if(cubeInstruction.instruction != CubeInstruction.Jump || cubeInstruction.teleportDestination != null)
			{
				cubeInstruction.ShowInstruction(true);
			}
		}
		else
		{
			LevelUIManager.Instance.OutOfLevel();
			GetComponent<PlayerMove>().Fall();
		}
		currentlyRewinding = false;
	}
}
