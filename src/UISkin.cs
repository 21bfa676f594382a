/*
 * Runs the skin selection screen on top of dc.UIList. Show builds one node per skin, and
 * OnInstantiateNode gives each UISkinButton its index as skinId. It then re-inits every button and
 * slides the panel in. When the slide ends, it enables scrolling, scrolls to curBtn and may show
 * the daily skin popup. Buttons change only skinId; OnExit calls ApplyChanged, which commits a
 * different id and leaves through the main menu.
 */
#define USE_TWEENER

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UISkin : dc.UIList
{
	public Text curCount;
	public Text maxCount;
	public Text starCount;
    public Text textCoin;
    public GameObject panelGem;
    public GameObject panelCoin;

    public bool hasChanged = false;

    private int prevSkinId;
	public int skinId;
    public GameObject curBtn;

    public void Show()
	{
        MyDebug.Log("dev--UISkin--Show");
        this.gameObject.SetActive(true);
        MakeList(MonoSingleton<SkinManager>.Instance.GetMaxCount());

        // Scrolling stays off until the slide-in ends; the sequence callback turns it back on.
        scrollRect.enabled = false;
       
		// prevSkinId keeps the id on entry so that ApplyChanged can tell whether a tap changed
		// skinId.
		prevSkinId = skinId = MonoSingleton<SkinManager>.Instance.skinId;

		curCount.text = string.Format("{0}", MonoSingleton<SkinManager>.Instance.GetUnlockedCount());
		maxCount.text = string.Format ("{0}", MonoSingleton<SkinManager>.Instance.GetMaxCount());

        if(true == GameInfo.bUseCoin)
        {
            panelCoin.SetActive(true);
            panelGem.SetActive(false);
            textCoin.text = MonoSingleton<GameInfo>.Instance.Coin.ToString();
        }
        else
        {
            panelCoin.SetActive(false);
            panelGem.SetActive(true);
            starCount.text = string.Format("{0}", MonoSingleton<GameInfo>.Instance.Star);
        }

        // Each opening clears the skin notice flag and marks the screen as visited in PlayerPrefs.
        PlayerPrefs.SetInt("SKIN_NOTICE", 0);
        PlayerPrefs.SetInt("VISIT_SKIN", 1);

		MonoSingleton<SkinManager>.Instance.ConfirmNewUnlockSkin();
		MonoSingleton<UI>.Instance.ready.Show();

		// This must come before the slide, because the selected button's AsSelected sets curBtn,
		// which the callback uses.
		for (int i = 0; i < content.transform.childCount; i++)
		{
			var btn = content.transform.GetChild(i).GetComponent<UISkinButton>();
			if (btn != null) btn.Init();
		}

        RectTransform rect = GetComponent<RectTransform>();
        if (rect)
        {

            // The first child is taken as the sliding panel; it starts at x -640 and moves to 0 in
            // 0.2 s.
            Transform panel = rect.GetChild(0);
            panel.localPosition = new Vector3(-640, 0, 0);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(panel.DOLocalMoveX(0, 0.2f));
            sequence.AppendCallback(() => {

                scrollRect.enabled = true;
                if (curBtn != null)
                {
                    //滚动层的高度
                    float height = curBtn.GetComponent<RectTransform>().rect.width;
                    //滚动层的当前位置
                    float curPos = curBtn.transform.localPosition.y + scrollRect.viewport.rect.height * 0.5f - height;
                    //总高度 - viewport高度
                    float contentHeight = scrollRect.content.rect.height - scrollRect.viewport.rect.height;

                    // Example: content 2000 and viewport 800 give contentHeight 1200. A button at
                    // y -900 with width 200 gives curPos -900 + 400 - 200 = -700, so normalised_y
                    // is 500 / 1200, about 0.42, before clamping to 0..1.
                    float normalised_y = (contentHeight + curPos) / contentHeight;
                    if (normalised_y < 0) normalised_y = 0;
                    else if (normalised_y > 1) normalised_y = 1;
                    scrollRect.DOVerticalNormalizedPos(normalised_y, 0.2f);
                }

                ShowDailySkinPopup();
            });
        }
	}

	public override void OnInstantiateNode(int index, GameObject node)
	{
		UISkinButton btn = node.GetComponent<UISkinButton>();
		btn.skinId = index;
	}

	public void OnExit()
	{
		MonoSingleton<SoundFx>.Instance.PlayClick();

        // True means the skin changed and OnGoMain took over, so the slide-out is skipped.
        if (ApplyChanged())
        {
            return;
        }

        RectTransform rect = GetComponent<RectTransform>();
        if (rect)
        {
            Transform panel = rect.GetChild(0);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(panel.DOLocalMoveX(-640, 0.2f, true));
            sequence.AppendCallback(() => {
                panel.localPosition = new Vector3(0, 0, 0);
                this.gameObject.SetActive(false);

            });
        }


    }

    public void OnTail()
    {
		MonoSingleton<SoundFx>.Instance.PlayClick();

		MonoSingleton<UI>.Instance.skin.gameObject.SetActive(false);
		MonoSingleton<UI>.Instance.tail.Show();
		
    }

	public void OnRoad()
	{
		MonoSingleton<SoundFx>.Instance.PlayClick();

		MonoSingleton<UI>.Instance.skin.gameObject.SetActive(false);
		MonoSingleton<UI>.Instance.road.Show();
	}

    public bool ApplyChanged()
	{
		if (prevSkinId != skinId)
		{
            // Order: set ForceNoAds, go to the main menu through gamestateEnd, then store the new
            // skin with SkinManager.
            MonoSingleton<GameInfo>.Instance.ForceNoAds = true;
            MonoSingleton<GameController>.Instance.gamestateEnd.OnGoMain();
            MonoSingleton<SkinManager>.Instance.SetSkin(skinId);
            return true;
        }
        return false;
	}

	public void UpdateList()
	{
		for (int i = 0; i < content.transform.childCount; i++)
		{
			Transform child = content.transform.GetChild(i);
			if (child == null)
				continue;
			UISkinButton btn = child.GetComponent<UISkinButton>();
			if (btn == null)
				continue;
			btn.Init();
		}
	}

    public void ShowDailySkinPopup()
    {
        // Nothing shows before the first game has been played.
        if (GameInfo.PlayCount == 0)
            return;

        int current = PlayerPrefs.GetInt("GAINED_DAILYSKIN", 0);
        int popup = PlayerPrefs.GetInt("POPUP_DAILYSKIN", 0);

        // The popup shows only when the gained count exceeds the last shown one. With gained 3 and
        // shown 2, it opens for 3 and stores 3, so the next call returns here.
        if (current <= popup)
            return;

        MonoSingleton<UI>.Instance.dailyHiddenSkinPopup.Show(current);
        PlayerPrefs.SetInt("POPUP_DAILYSKIN", current);
    }
}
