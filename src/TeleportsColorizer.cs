/*
 * Hands out teleporter colors from a serialized palette and can color every teleporter pair in the
 * scene. Awake copies the palette into a working pool; GetAvailableColor takes colors from its
 * front, RestoreColor puts a color back at the end, and RemoveColor takes out a near match.
 * ExecuteInEditMode makes Awake, and so the static Instance, run in the editor too.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TeleportsColorizer : MonoBehaviour
{
    public static TeleportsColorizer Instance;

	[SerializeField]
	private Color[] colors;

	/// <summary>
	/// Working pool of free colors; the serialized array stays unchanged.
	/// </summary>
	private List<Color> colorsList;

	void Awake()
    {
		Instance = this;
        colorsList = new List<Color>();
        for (int i = 0, colorsLength = colors.Length; i < colorsLength; i++)
		{
			colorsList.Add(colors[i]);
		}
    }

    public Color GetAvailableColor()
    {
        if (colorsList.Count > 0)
        {
            Color color = colorsList[0];
            // Colors are handed out in palette order, with restored ones coming last.
            colorsList.RemoveAt(0);
            return color;
        }
        else
        {
            Debug.LogError("No more available colors");
            // An exhausted pool logs an error and returns black.
            return Color.black;
        }
    }

    public void RestoreColor(Color color)
    {
        colorsList.Add(color);
    }

    public void RemoveColor(Color colorToRemove)
    {
        foreach (Color color in colorsList)
        {
            Color diffColor = color - colorToRemove;
            // Alpha is ignored. Example: pool red (1, 0, 0) matches (0.95, 0.05, 0) since each
            // difference is under 0.1.
            if (Mathf.Abs(diffColor.r) < 0.1f && Mathf.Abs(diffColor.g) < 0.1f && Mathf.Abs(diffColor.b) < 0.1f)
            {
                colorsList.Remove(color);
                // Only the first match is removed, and leaving the loop at once avoids enumerating
                // a list that was just changed.
                break;
            }
        }
    }

    private void ColorizeTeleporters()
    {
        GameObject[] teleporterCubesObjects = GameObject.FindGameObjectsWithTag("Cube");
        // Fisher–Yates shuffle: each slot swaps with a random index from itself to the end, so
        // which pair gets which color varies between runs.
        for (int i = 0; i < teleporterCubesObjects.Length; i++) // shuffle the array
        {
            GameObject temp = teleporterCubesObjects[i];
            int randomIndex = UnityEngine.Random.Range(i, teleporterCubesObjects.Length);
            teleporterCubesObjects[i] = teleporterCubesObjects[randomIndex];
            teleporterCubesObjects[randomIndex] = temp;
        }
        List<Cube> coloredTeleporterCubes = new List<Cube>();
        int currentColor = 0;
        for (int i = 0, teleporterCubesObjectsLength = teleporterCubesObjects.Length; i < teleporterCubesObjectsLength; i++)
        {
            Cube cube = teleporterCubesObjects[i].GetComponent<Cube>();
            Instruction cubeInstruction = cube.GetComponent<Instruction>();
            // Recording each destination stops a pair from being colored again when its other end
            // comes up later in the shuffled order.
            if (cubeInstruction.teleportDestination != null && !coloredTeleporterCubes.Contains(cube))
            {
                // Colors come from the serialized array, not the pool, and pairs beyond its length
                // are left uncolored with an error.
                if (currentColor < colors.Length)
                {
                    cubeInstruction.SetTeleportColor(colors[currentColor]);
                    cubeInstruction.teleportDestination.GetComponent<Instruction>().SetTeleportColor(colors[currentColor]);
                    currentColor++;
                    coloredTeleporterCubes.Add(cubeInstruction.teleportDestination);
                }
                else
                {
                    Debug.LogError("Not enough colors to color the teleporters");
                }
            }
        }
    }
}
