using UnityEngine;

/// <summary>
/// A lily-pad cube of the level: start, end, falling or plain, with its Instruction on the same
/// object. A falling cube sinks once the frog has used it.
/// </summary>
public class Cube : MonoBehaviour
{
	public bool isStart;
	public bool isEnd;
	public bool falls;
	[HideInInspector]
	public bool underWater;
	[HideInInspector]
	public bool steppedOn;
	[HideInInspector]
	public Instruction instruction;

	[SerializeField]
	private MeshRenderer cubeRenderer, foamRenderer;
	private Material normalMaterial;

	void Awake()
	{
		instruction = GetComponent<Instruction>();
		normalMaterial = cubeRenderer.material;
	}

	public void Initialize()
	{
		isEnd = false;
		falls = false;
		SteppedOn(false);
		instruction.SetInstruction(CubeInstruction.None, false);
	}

	public void ToggleFalls()
	{
		falls = !falls;
	}

	/// <summary>
	/// A level has one end cube: the one made the end before becomes a plain cube again.
	/// </summary>
	public void SetIsEnd(bool isEnd)
	{
		if(isEnd && transform.parent != null)
		{
			foreach(Cube cube in transform.parent.GetComponentsInChildren<Cube>())
			{
				cube.isEnd = false;
			}
		}
		this.isEnd = isEnd;
	}

	/// <summary>
	/// Records the visit; a falling cube sinks as the frog leaves it, so landing on it again ends in
	/// the water. SteppedOn(false) forgets the visit and brings the cube back up.
	/// </summary>
	public void SteppedOn(bool stepped)
	{
		steppedOn = stepped;
		underWater = stepped && falls;
	}

	public bool CanSetInstruction()
	{
		return !isStart && !isEnd && instruction.teleportDestination == null && !LevelManager.Instance.levelStarted;
	}

	public void SetBatterySavingMode(bool on, Material saverMaterial, Material foamMaterial)
	{
		cubeRenderer.material = on ? saverMaterial : normalMaterial;
		cubeRenderer.receiveShadows = !on;
		foamRenderer.material = on ? saverMaterial : foamMaterial;
	}
}
