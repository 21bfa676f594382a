/*
 * Fills the skin condition popup from a SkinTable and opens it through MsgBox.Show. Show writes
 * the icon, description, target and current counts, gauge, hidden-skin day label and the coin or
 * gem icon. ShowBuyPopup and ShowNewSkin reuse it and store a callback in onYes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkinConditionPopup : MsgBox
{
	public Image icon;
	public Image gauge;
	public Image gaugeBg;

	public Text count;
	public Text max;
	public Text desc;
	public Text hiddenDesc;
    public Text price;

    public GameObject imgGem;
    public GameObject imgCoin;

    public void Show(Sprite spr, SkinTable table, bool isHidden = false)
	{
        MyDebug.Log("dev--UISkinConditionPopup--ShowPopup");

        // A null sprite keeps the icon from the previous opening.
        if (spr != null)
		{
			icon.sprite = spr;
		}

		if (table != null)
		{
            MyDebug.Log("dev--UISkinConditionPopup--ShowPopup==" + table.GetDesc());

            // The description is written only when table.type is above 0; otherwise the earlier
            // text stays.
            if (table.type > 0 && desc != null)
			{
				desc.text = table.GetDesc();
			}

			if (max != null)
			{
				max.text = string.Format("{0}", table.value);
			}

			if (count != null)
			{
				count.text = string.Format("{0}", table.GetAchieveCount());
			}

			if (gauge != null)
			{
				gauge.fillAmount = table.GetAchieveRate();
			}


            // Hidden skins swap the gauge for a day label built from table.value.
            if (isHidden)
            {
                hiddenDesc.gameObject.SetActive(true);
                gaugeBg.gameObject.SetActive(false);

                hiddenDesc.text = string.Format("第 {0} 天", table.value);
            }
            else
            {
                if (hiddenDesc != null)
                {
                    hiddenDesc.gameObject.SetActive(false);
                }

                if (gaugeBg != null)
                {
                    gaugeBg.gameObject.SetActive(true);
                }
            }


            // The currency icon follows GameInfo.bUseCoin, matching the coin or gem panel on the
            // list screens.
            if (true == GameInfo.bUseCoin)
            {
                if (imgGem != null)
                {
                    imgGem.SetActive(false);
                }

                if (imgCoin != null)
                {
                    imgCoin.SetActive(true);
                }
            }
            else
            {
                if (imgGem != null)
                {
                    imgGem.SetActive(true);
                }

                if (imgCoin != null)
                {
                    imgCoin.SetActive(false);
                }
            }

        }

		Show();
	}

	public void ShowBuyPopup(Sprite spr, SkinTable table, System.Action callback)
	{
		Show(spr, table);
        // The callback goes into onYes, inherited from MsgBox, after the popup has been filled and
        // shown.
        onYes = callback;
	}

	public void ShowNewSkin(Sprite spr, System.Action callback)
	{
		if (spr != null)
		{
			icon.sprite = spr;
		}

        // Only the icon and callback are set here; the texts and gauge keep whatever the last Show
        // wrote.
        onYes = callback;

        Show();
	}
}
