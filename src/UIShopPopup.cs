/*
 * Fills the shop popup's price labels and handles the coin-for-video and coin purchase buttons.
 * ShowShop and ShowNewShop both open the box through MsgBox.Show and then write localized store
 * prices. ShowNewShop also relabels and hides buttons by child path. On500CoinWithAd grants coins
 * only after a rewarded video completes. OnBuyHeartWithCoin hands the purchase to Android Java
 * classes, naming a GameObject and a method for the result.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;

public class UIShopPopup : MsgBox
{
    public Text[] prices;
    public TextMeshProUGUI[] newShopPrices;

    public Text textPriceNoAds;
    public Text textPriceBuyHeart;

    public GameObject[] btnGems;
    public GameObject[] btnCoins;

    public GameObject btnBuy10Lives;
    public Button btnNoAds;

    public void ShowShop()
    {
        Show();
        MyDebug.Log("dev--ShowShop--Show");
        prices[0].text = DalmevanSauce.GetLocalizedProductPrice("com.evtator.colorroad.remove_ads");
        prices[1].text = DalmevanSauce.GetLocalizedProductPrice("com.evtator.colorroad.buy_revive_life");

        // Only for this cohort do the coin prices and coin buttons appear and the ten-lives and
        // remove-ads buttons get hidden; the remove-ads button is also scaled to zero. In this
        // branch, prices must hold at least five labels.
        if(DalmevanSauce.GetPlayerCohort() == "ADD_WHEEL_OF_FORTUNE")
        {
            prices[2].text = DalmevanSauce.GetLocalizedProductPrice("com.evtator.colorroad.coin1");
            prices[3].text = DalmevanSauce.GetLocalizedProductPrice("com.evtator.colorroad.coin2");
            prices[4].text = DalmevanSauce.GetLocalizedProductPrice("com.evtator.colorroad.coin3");

            for (int i = 0; i < btnCoins.Length; i++)
            {
                btnCoins[i].SetActive(true);
            }
            
            btnBuy10Lives.SetActive(false);
            btnNoAds.gameObject.SetActive(false);
            btnNoAds.transform.localScale = Vector3.zero;
        }
    }

    public void ShowNewShop()
    {
        Show();
        MyDebug.Log("dev--UIShopPopup--ShowNewShop");

        textPriceNoAds.text = DalmevanSauce.GetLocalizedProductPrice("com.evtator.colorroad.remove_ads");
        textPriceBuyHeart.text = DalmevanSauce.GetLocalizedProductPrice("com.evtator.colorroad.buy_revive_life");

        if(DalmevanSauce.IsPremium() == true)
            btnNoAds.interactable = false;


        btnNoAds.gameObject.SetActive(false);

        OnChinesization();
    }

    public void On500CoinWithAd()
    {
        if (DalmevanSauce.IsRewardedVideoAvailable() == true)
        {
            // The coins are added inside the callback, so an incomplete video adds nothing. The
            // ready screen's coin label is refreshed right after the add.
            DalmevanSauce.ShowRewardedVideo((bool bComplete) => {

                if (bComplete)
                {
                    MonoSingleton<GameInfo>.Instance.Coin += 30;

                    MonoSingleton<UI>.Instance.ready.UpdateCoin();
					MonoSingleton<UI>.Instance.noticePopup.Show ("你得到30枚金币。");
				}
				else
				{
					MonoSingleton<UI>.Instance.noticePopup.Show ("视频不完整。");
				}
			});
		}
		else
		{
			MonoSingleton<UI>.Instance.noticePopup.Show ("暂不可用。");
		}
	}



    public void OnBuyHeartWithCoin()
    {
        MyDebug.Log("dev--UIShopPopup--OnBuyHeartWithCoin购买金币:"+ MonoSingleton<GameInfo>.Instance.gameObject.name);
        // These statics name the GameInfo object and the method OnPurchaseSuccess for the Java
        // side to address by name. They are set before payNew is called.
        AndroidJavaClass purchaseHelper = new AndroidJavaClass("org.roid.purchase.PurchaseHelper");
        purchaseHelper.SetStatic("purchaseObject", MonoSingleton<GameInfo>.Instance.gameObject.name);


        purchaseHelper.SetStatic("purchaseFunction", "OnPurchaseSuccess");

        AndroidJavaClass javaClass = new AndroidJavaClass("org.roid.mio.billing.MioBillingManager");
        javaClass.CallStatic("payNew", new object[] { "com.evtator.colorroad.buy_coins" });


    }

    private void OnChinesization()
    {
        // With a media flag of 0, the video-for-coins button is hidden and scaled to zero. The
        // label texts below are written either way.
        if (MyAdvertisementManager.OnGetMediaFlag() == 0)
        {
            transform.Find("Box/ButtonCoinWithAds").gameObject.SetActive(false);
            transform.Find("Box/ButtonCoinWithAds").localScale = Vector3.zero;
        }

        transform.Find("Box/ButtonCoinWithAds/TextMeshPro Text").GetComponent<TextMeshProUGUI>().text = "X30";
        transform.Find("Box/ButtonBuyHeartWithCoin/TextMeshPro Text").GetComponent<TextMeshProUGUI>().text = "X300";
        transform.Find("Box/ButtonBuyHeartWithCoin/TextPrice (1)").GetComponent<Text>().text = "¥ 6";
        // The price icon takes the sprite of its sibling Image (1), which is then hidden, so only
        // one icon shows.
        transform.Find("Box/ButtonBuyHeartWithCoin/Image").GetComponent<Image>().sprite = transform.Find("Box/ButtonBuyHeartWithCoin/Image (1)").GetComponent<Image>().sprite;
        transform.Find("Box/ButtonBuyHeartWithCoin/Image (1)").gameObject.SetActive(false);
    }
}
