/*
 * Shows one levels group button: UpdateVisuals picks the background sprite by group status,
 * SetSelected toggles the highlight object, and a click asks LevelsInfoManager to select this
 * group.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelsGroupPanelUI : MonoBehaviour
{
	[SerializeField]
	private int groupNumber;
	[SerializeField]
	private Sprite started;
	[SerializeField]
	private Sprite notStarted;
	[SerializeField]
	private Sprite allLevelsCleared;
	[SerializeField]
	private Image background;
	[SerializeField]
	private Image selected;

	public void SetSelected(bool isSelected)
	{
		selected.gameObject.SetActive(isSelected);
	}

	public void UpdateVisuals(LevelsInfoManager.GroupStatus groupStatus)
	{
		switch(groupStatus)
		{
			case LevelsInfoManager.GroupStatus.NotStarted:
				background.sprite = notStarted;
				break;
			case LevelsInfoManager.GroupStatus.Started:
				background.sprite = started;
				break;
			case LevelsInfoManager.GroupStatus.Completed:
				background.sprite = allLevelsCleared;
				break;
		}
	}

	public void SetGroupSelected()
	{
		// groupNumber is set 1-based and passed 0-based, so 1 selects index 0.
		LevelsInfoManager.Instance.SelectGroup(groupNumber - 1, false, true);
	}
}
