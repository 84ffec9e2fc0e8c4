using UnityEngine;

/// <summary>
/// Shows the rate prompt once the player has cleared enough levels. Survives scene loads, since
/// levels are cleared in the level scene.
/// </summary>
public class RateManager : MonoBehaviour
{
	public static RateManager Instance;

	public int minLevelForPrompt = 5;

	[SerializeField]
	private Animator ratePanelAnimator;

	void Awake()
	{
		if(Instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void OpenPanel(float delay)
	{
		Invoke("ShowPanel", delay);
	}

	private void ShowPanel()
	{
		ratePanelAnimator.SetBool("Show", true);
	}
}
