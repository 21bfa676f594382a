/*
 * Draws one cell of the road list and handles taps on it. UIRoad gives each cell its roadId when
 * it builds the list. Init reads RoadInfo and SkinTable from RoadManager, compares the id with
 * UIRoad.roadId, and shows the locked, unlocked or selected look. Tapping an unlocked cell writes
 * its id into UIRoad, which then runs Init again on every cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRoadButton : MonoBehaviour
{
	public Image skin;
	public Image selected;
	public Image unlocked;
	public Image gaugeBg;
	public Image gauge;

	public int roadId = 0;

	private RoadInfo info;
	private bool isUnlocked = false;
	private bool isSelected = false;


	public void Init()
	{
		// Id 0 skips the lookup, so the flags keep their last values and the cell is drawn from
		// them.
		if (roadId > 0)
		{
			info = MonoSingleton<RoadManager>.Instance.GetInfo(roadId);
			skin.sprite = info.icon;

			SkinTable table = MonoSingleton<RoadManager>.Instance.GetTable(roadId);
			if (table != null)
			{
				gauge.fillAmount = table.GetAchieveRate();
				// Without a table, the unlocked flag keeps its earlier value.
				isUnlocked = table.IsUnlocked();
			}

			if (MonoSingleton<UI>.Instance.road.roadId == roadId)
			{
				isSelected = true;
			}
            else
            {
				isSelected = false;
            }
		}
		
		if (!isUnlocked)
		{
			AsLocked();
		}
		else if (!isSelected)
		{
			AsUnlocked();
		}
		else
		{
			AsSelected();
		}
	}

	public void OnSelect()
	{
		MonoSingleton<SoundFx>.Instance.PlayClick();

		if (!isUnlocked)
		{
			SkinTable table = MonoSingleton<RoadManager>.Instance.GetTable(roadId);
			if (table != null)
			{
				MonoSingleton<UI>.Instance.skinPopup.Show(info.icon, table);
			}
		}
		else if (!isSelected)
		{
			MonoSingleton<UI>.Instance.road.roadId = roadId;
			MonoSingleton<UI>.Instance.road.UpdateList();
		}
	}

	private void AsSelected()
	{
		selected.gameObject.SetActive(true);
		unlocked.gameObject.SetActive(false);
		gaugeBg.gameObject.SetActive(false);

        // UIRoad reads this after its short delay to scroll the list to the selected cell.
        MonoSingleton<UI>.Instance.road.curBtn = this.gameObject;

    }

	private void AsLocked()
	{
		selected.gameObject.SetActive(false);
		unlocked.gameObject.SetActive(false);
		gaugeBg.gameObject.SetActive(true);
	}

	private void AsUnlocked()
	{
		selected.gameObject.SetActive(false);
		unlocked.gameObject.SetActive(true);
		gaugeBg.gameObject.SetActive(false);
	}
}
