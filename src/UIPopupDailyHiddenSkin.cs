/*
 * Daily hidden-skin popup: each slot i stands for day i+1 and the hidden skin at list index i. It
 * reveals earlier days' icons at once, animates today's icon in with a spark, colours reached day
 * labels, opens the box and then writes fixed text into the labels.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupDailyHiddenSkin : MsgBox
{
    public Image[] skin;
    public Text[] day;
    

    public void Show(int currentDay)
	{
        MyDebug.Log("devlog--UIPopupDailyHiddenSkin--Show");
        var color = new Color();
        // Highlight colour for every day reached, parsed once from the hex string.
        ColorUtility.TryParseHtmlString("#FB1BA7FF", out color);
        for (int i = 0; i < skin.Length; i++)
        {
            // The hidden list and day must have at least skin.Length entries.
            var skinId =  MonoSingleton<SkinManager>.Instance.GetHiddenList()[i];
            dcUtil.Log(skinId);
            var skin_info = MonoSingleton<SkinManager>.Instance.GetSkinInfo(skinId);
            if ( skin_info!= null)
            {
                // Example with currentDay 3: slots 0 and 1 show at full alpha, and slot 2 starts
                // transparent. A spark appears there after 0.5 s and is destroyed after 1 s, while
                // the icon fades in over 0.5 s. Slots 3 and up are left as they were.
                if (i + 1 == currentDay)
                {
                    var child = skin[i].transform.Find("Image");
                    if (child != null)
                    {
                        Color temp = child.GetComponent<Image>().color;
                        temp.a = 0;
                        child.GetComponent<Image>().color = temp;
                        child.GetComponent<Image>().sprite = skin_info.icon;
                        Sequence sequence = DOTween.Sequence();
                        //播放动画
                        sequence.AppendInterval(0.5f).AppendCallback(()=> {
                            var fx = GameObject.Instantiate(Player.Instance.fxSpark, child.transform);

                            Destroy(fx, 1f);
                        });
                        sequence.Append(child.GetComponent<Image>().DOFade(1f, 0.5f));
                    }
                    day[i].color = color;
                }
                else if (i < currentDay)
                {
                    var child = skin[i].transform.Find("Image");
                    if (child != null)
                    {
                        child.GetComponent<Image>().sprite = skin_info.icon;
                        Color temp = child.GetComponent<Image>().color;
                        temp.a = 1;
                        child.GetComponent<Image>().color = temp;
                    }
                    day[i].color = color;
                }
            }
        }

        Show();

        Chinesization();
    }

    private void Chinesization()
    {
        transform.Find("Box/Msg").GetComponent<Text>().text = "每天隐藏皮肤";
        // Days 1–6 get their label text; paths not found are skipped. Only text changes here, so
        // colours set above remain.
        for (int i = 1; i < 7; i++)
        {
            var path = "Box/ImageSkin" + i + "/Day" + i;
            if (transform.Find(path))
            {
                transform.Find(path).GetComponent<Text>().text = "第" + i + "天";
            }
        }
    }
}
