#define USE_TWEENER

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIRoad : dc.UIList
{
	public Text curCount;
	public Text maxCount;
	public Text starCount;
    public Text textCoin;
    public GameObject panelGem;
    public GameObject panelCoin;
    public bool hasChanged = false;

	private int prevId;
	public int roadId;
    public GameObject curBtn;


    public void Show()
	{
        MyDebug.Log("dev--UIRoad--Show");
        this.gameObject.SetActive(true);
        MakeList(MonoSingleton<RoadManager>.Instance.GetMaxCount());

        scrollRect.enabled = false;
        
		prevId = roadId = MonoSingleton<RoadManager>.Instance.roadId;

		curCount.text = string.Format("{0}", MonoSingleton<RoadManager>.Instance.GetUnlockedCount());
		maxCount.text = string.Format("{0}", MonoSingleton<RoadManager>.Instance.GetMaxCount());

        if (true == GameInfo.bUseCoin )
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


		MonoSingleton<RoadManager>.Instance.ConfirmNewUnlockSkin();
		MonoSingleton<UI>.Instance.ready.Show();

        UpdateList();

#if USE_TWEENER
		RectTransform rect = GetComponent<RectTransform> ();
		if (rect) {
			Transform panel = rect.GetChild (0);
			panel.localPosition = new Vector3 (0, 0, 0);
		}
#endif

        for (int i = 0; i < content.transform.childCount; i++)
        {
            var btn = content.transform.GetChild(i).GetComponent<UIRoadButton>();
            if (btn != null) btn.Init();
        }

        DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => {

            scrollRect.enabled = true;
            if (curBtn != null)
            {
                //滚动层的高度
                float height = curBtn.GetComponent<RectTransform>().rect.width;
                //滚动层的当前位置
                float curPos = curBtn.transform.localPosition.y + scrollRect.viewport.rect.height * 0.5f - height;
                //总高度 - viewport高度
                float contentHeight = scrollRect.content.rect.height - scrollRect.viewport.rect.height;
                
                float normalised_y = (contentHeight + curPos) / contentHeight;
                if (normalised_y < 0) normalised_y = 0;
                else if (normalised_y > 1) normalised_y = 1;
                scrollRect.DOVerticalNormalizedPos(normalised_y, 0.2f);
            }

        });

    }

	public override void OnInstantiateNode(int index, GameObject node)
	{
		UIRoadButton btn = node.GetComponent<UIRoadButton>();
		btn.roadId = index;
	}

	public void OnExit()
	{
		MonoSingleton<SoundFx>.Instance.PlayClick();

        ApplyChanged();

        if (MonoSingleton<UI>.Instance.skin.ApplyChanged())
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

    public void OnSkin()
    {
        MonoSingleton<SoundFx>.Instance.PlayClick();

        ApplyChanged();

        MonoSingleton<UI>.Instance.skin.gameObject.SetActive(true);
        MonoSingleton<UI>.Instance.road.gameObject.SetActive(false);
    }


    public void OnTail()
    {
        MonoSingleton<SoundFx>.Instance.PlayClick();

        ApplyChanged();

        MonoSingleton<UI>.Instance.road.gameObject.SetActive(false);
        MonoSingleton<UI>.Instance.tail.Show();

    }

    public void ApplyChanged()
	{
		if (prevId != roadId)
        {
            MonoSingleton<RoadManager>.Instance.SetSkin(roadId);
        }
	}

	public void UpdateList()
	{
		for (int i = 0; i < content.transform.childCount; i++)
		{
			Transform child = content.transform.GetChild(i);
			if (child == null)
				continue;
			UIRoadButton btn = child.GetComponent<UIRoadButton>();
			if (btn == null)
				continue;
			btn.Init();
		}
	}
}
