/*
 * Draws one cell of the skin list and handles taps on it. UISkin gives each cell its skinId while
 * building the list. Init reads SkinInfo and SkinTable from SkinManager, compares the id with
 * UISkin.skinId, and picks the locked, unlocked or selected look. Hidden skins keep a placeholder
 * sprite and a day label until unlocked. Tapping an unlocked cell writes its id into UISkin and
 * re-inits every cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkinButton : MonoBehaviour
{
	public Image skin;
	public Image selected;
	public Image unlocked;
	public Image gaugeBg;
	public Image gauge;
	public Text hiddenDesc;

	public int skinId = 0;

	private SkinInfo info;
	private bool isUnlocked = false;
	private bool isSelected = false;


	public void Init()
	{
		// Id 0 skips the lookup and keeps the previous flags; info then stays null, and AsLocked
		// draws such a cell as an ordinary locked one.
		if (skinId > 0)
		{
            dcUtil.Log("SkinButton::Init"+ skinId);


            info = MonoSingleton<SkinManager>.Instance.GetSkinInfo(skinId);
			

			SkinTable table = MonoSingleton<SkinManager>.Instance.GetTable(skinId);
			if (table != null)
			{
				gauge.fillAmount = table.GetAchieveRate();
				// Without a table, the unlocked flag keeps its earlier value.
				isUnlocked = table.IsUnlocked();
			}

			if (MonoSingleton<UI>.Instance.skin.skinId == skinId)
			{
				isSelected = true;
			}
			else
			{
				isSelected = false;
			}

			// A hidden skin shows SkinManager's placeholder sprite until it is unlocked; any other
			// skin shows its own icon.
			if (!info.isHiddenSkin)
			{
				skin.sprite = info.icon;
			}
			else
			{
				if (!isUnlocked)
				{
					skin.sprite = MonoSingleton<SkinManager>.Instance.sprHidden;
				}
				else
				{
					skin.sprite = info.icon;
				}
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
			SkinTable table = MonoSingleton<SkinManager>.Instance.GetTable(skinId);
			if (table != null)
			{
				// The current sprite is passed on, so a locked hidden skin also shows the
				// placeholder in the popup.
				MonoSingleton<UI>.Instance.skinPopup.Show(skin.sprite, table, info.isHiddenSkin);
			}
		}
		else if (!isSelected)
		{
			MonoSingleton<UI>.Instance.skin.skinId = skinId;
			// Running Init on every cell moves the selected look from the old cell to this one.
			MonoSingleton<UI>.Instance.skin.UpdateList();
		}
	}

	private void AsSelected()
	{
		selected.gameObject.SetActive(true);
		unlocked.gameObject.SetActive(false);
		gaugeBg.gameObject.SetActive(false);

        MonoSingleton<UI>.Instance.skin.curBtn = this.gameObject;

    }

	private void AsLocked()
	{
		selected.gameObject.SetActive(false);
		unlocked.gameObject.SetActive(false);
		gaugeBg.gameObject.SetActive(true);

		// A locked hidden skin hides the gauge and shows table.value as a day number instead.
		if (info != null && info.isHiddenSkin)
		{
			skin.sprite = MonoSingleton<SkinManager>.Instance.sprHidden;
			gaugeBg.gameObject.SetActive(false);

			if (hiddenDesc != null)
			{
				hiddenDesc.gameObject.SetActive(true);

				SkinTable table = MonoSingleton<SkinManager>.Instance.GetTable(skinId);
				if (table != null)
				{
					hiddenDesc.text = string.Format("第 {0} 天", table.value);
				}
			}
		}
		else
		{
			if (hiddenDesc != null)
			{
				hiddenDesc.gameObject.SetActive(false);
			}
		}
	}

	private void AsUnlocked()
	{
		selected.gameObject.SetActive(false);
		unlocked.gameObject.SetActive(true);
		gaugeBg.gameObject.SetActive(false);
	}
}
