// The SDK facade: purchases (Unity IAP and Android billing), ads, cohorts, leaderboard, analytics, GDPR requests, encryptor, exit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Dalmevan.Sauce.Internal.GDPR;
using StandIn;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using Xunit;

public class SdkTests : GameTest
{
    /// <summary>
    /// Shortcuts to the game's state object and to the text of the shared notice popup, which
    /// purchase failures and rewards write to.
    /// </summary>
    static GameInfo Info => GameInfo.Instance;
    static string Notice => UI.Instance.noticePopup.text.text;

    /// <summary>
    /// A purchase takes two clicks, the shop button and the confirming popup's OnYes, then one
    /// second for the answer to arrive.
    /// </summary>
    static void Buy(string button, string popup) { Click(button); Click(popup + ".OnYes"); Wait(1); }

    /// <summary>
    /// Expects the ready screen to be open already; 20 s is enough for the ball to die on the
    /// endless road and end the game.
    /// </summary>
    static void DieInEndless()
    {
        Click("GameStateReady.End"); Click("UITutorial.OnOk"); Wait(20);
        Assert.True(GameController.Instance.IsEnd());
    }

    [Fact]
    public void UnpaidPurchasesShowTheFailureAndCreditNothing()
    {
        ToReadyScreen();
        Buy("UIReady.OnBuyCoin1", "UIPopupBuyCoin");
        // Without TestPays the store answers PurchasingUnavailable, and that text appears in the
        // notice.
        Assert.Equal("PurchasingUnavailable", Notice);
        Buy("UIReady.OnBuyHeart", "UIPopupBuyHeart");
        // Cleared so the next assertion proves that OnNoAds wrote the notice itself.
        UI.Instance.noticePopup.text.text = "";
        Click("UIReady.OnNoAds");
        Assert.Equal("PurchasingUnavailable", Notice);
        // Each string split on spaces gives "click", a method name and any argument; Program.Run
        // refuses these store callbacks and setters with ArgumentException, so a test can get
        // credit only through purchases.
        foreach (var answer in new[] { "IAPPurchase.OnPurchaseComplete com.evtator.colorroad.remove_ads", "UIReady.OnSuccessBuyCoin com.evtator.colorroad.coin1",
            "IAPPurchase.OnPurchaseFailure com.evtator.colorroad.coin2 DuplicateTransaction", "GameStateEnd.OnBuyReviveLifeSuccess", "GameInfo.set_Coin 100" })
            Assert.Throws<ArgumentException>(() => Program.Run(("click " + answer).Split(' ')));   // the store's answers are no buttons
        // Nothing was credited: no coins, no lives, no premium, and the no-ads button still works.
        Assert.Equal(0, Info.Coin);
        Assert.Equal(0, Info.ReviveLife);
        Assert.False(DalmevanSauce.IsPremium());
        Assert.True(UI.Instance.ready.btnNoAds.interactable);
        NoErrors();
    }

    [Fact]
    public void PaidPurchasesCreditCoinsLivesAndRemoveAds()
    {
        ToReadyScreen();
        // With TestPays the store answers as paid, so every Buy below is credited.
        UnityPurchasing.TestPays = true;
        Buy("UIReady.OnBuyCoin1", "UIPopupBuyCoin");
        Assert.Equal(100, Info.Coin);
        Buy("UIReady.OnBuyCoin2", "UIPopupBuyCoin");
        // The packs add up: 100, then 300 more for 400, then 500 more for 900.
        Assert.Equal(400, Info.Coin);
        Buy("UIReady.OnBuyCoin3", "UIPopupBuyCoin");
        Assert.Equal(900, Info.Coin);
        Assert.Equal("900", UI.Instance.ready.textCoin.text);
        Buy("UIReady.OnBuyHeart", "UIPopupBuyHeart");
        // The heart pack gives 10 revive lives.
        Assert.Equal(10, Info.ReviveLife);
        Click("UIReady.OnNoAds");
        Assert.True(DalmevanSauce.IsPremium());
        Assert.False(UI.Instance.ready.btnNoAds.interactable);
        // Once premium is bought, both the no-ads button and the restore button are disabled.
        Assert.False(UI.Instance.ready.btnRestore.interactable);
        // The sale is logged as a design event carrying the product and the price 2.99.
        Assert.Contains("purchase:com.evtator.colorroad.remove_ads:2.99", GameAnalyticsSDK.GameAnalytics.DesignEvents);
        NoErrors();
    }

    [Fact]
    public void RestoreBringsBackRemoveAdsWithoutCountingASale()
    {
        // Set before the ready screen opens, so the store starts in paying mode.
        UnityPurchasing.TestPays = true;
        ToReadyScreen();
        Click("UIReady.OnNoAds");
        Assert.True(DalmevanSauce.IsPremium());
        PlayerPrefs.DeleteKey("DalmevanSauce_Premium");   // a reinstall: the store still owns it
        // Cleared so the empty list below shows that the restore logged no sale.
        GameAnalyticsSDK.GameAnalytics.DesignEvents.Clear();
        Click("UIReady.OnRestore");
        Assert.True(DalmevanSauce.IsPremium());
        Assert.Empty(GameAnalyticsSDK.GameAnalytics.DesignEvents);
        NoErrors();
    }

    [Fact]
    public void AndroidBillingCreditsOnlyWhenPaid()
    {
        ToReadyScreen();
        Wait(2);   // GameInfo.AddPurchase asks for pending orders two seconds after start
        // The billing bridge's static fields must name GameInfo's object and its OnPurchaseSuccess
        // method, which receive the paid answer.
        var helper = new AndroidJavaClass("org.roid.purchase.PurchaseHelper");
        Assert.Equal(Info.gameObject.name, helper.GetStatic<string>("purchaseObject"));
        Assert.Equal("OnPurchaseSuccess", helper.GetStatic<string>("purchaseFunction"));
        // Before AndroidJavaClass.TestPays is set, both purchases leave coins and lives at 0.
        Click("UIShopPopup.OnBuyHeartWithCoin");
        Click("GameStateEnd.OnBuyReviveLife");
        Assert.Equal(0, Info.Coin);
        Assert.Equal(0, Info.ReviveLife);
        AndroidJavaClass.TestPays = true;
        Click("UIShopPopup.OnBuyHeartWithCoin");
        // Once paid, the coin purchase adds 300 coins and the life purchase adds 10 lives.
        Assert.Equal(300, Info.Coin);
        Click("GameStateEnd.OnBuyReviveLife");
        Assert.Equal(10, Info.ReviveLife);
        NoErrors();
    }

    [Fact]
    public void CohortChangeReloadsWithTheCohortScreens()
    {
        // A best score is saved before the start so the test can see which label shows it after
        // the cohort changes.
        PlayerPrefs.SetInt("BestScore", 42);
        ToReadyScreen();
        Assert.Equal("42", UI.Instance.ready.textScore.text);
        // Click passes the cohort name as the argument; the change reloads the Ready scene, so the
        // ready screen is opened again.
        Click("UIABTest.OnChangeABTest", "CHANGE_UI_SKIN");
        Wait(1);
        Assert.Equal("Ready", Engine.ActiveScene);
        ToReadyScreen();
        Assert.Equal("CHANGE_UI_SKIN", DalmevanSauce.GetPlayerCohort());
        // The CHANGE_UI_SKIN screens show the best score in textNewBestScore and keep bestIcon
        // hidden.
        Assert.Equal("42", UI.Instance.ready.textNewBestScore.text);
        Assert.False(UI.Instance.ready.bestIcon.activeSelf);

        // The reloaded "Ready" leaves one SDK: a purchase is credited once, a request still goes out.
        UnityPurchasing.TestPays = true;
        Buy("UIReady.OnBuyCoin1", "UIPopupBuyCoin");
        // 100, not 200: only one purchase handler remains after the reload.
        Assert.Equal(100, Info.Coin);
        bool answered = false;
        // Nothing listens on port 1 of the loopback address, so the error callback is expected;
        // either callback proves the request queue still runs.
        Requests.Get("http://127.0.0.1:1/", null, _ => answered = true, _ => answered = true);
        // Waits at most 100 rounds of 0.05 s game time plus 20 ms real time for the answer.
        for (int i = 0; i < 100 && !answered; i++) { Wait(0.05f); System.Threading.Thread.Sleep(20); }
        Assert.True(answered);
        NoErrors();
    }

    [Fact]
    public void EndlessRunReportsScoreToLeaderboardAndAnalytics()
    {
        ToReadyScreen();
        DieInEndless();
        int score = (int)Info.Score;
        Assert.True(score > 0);
        // The score goes to the leaderboard under "SCORE", the progression event is ENDLESS_ plus
        // the track, and the logged event is ROAD_ with the track in four digits, so track 2 gives
        // ROAD_0002.
        Assert.Contains(("SCORE", (long)score), Social.ReportedScores);
        Assert.Contains((GameAnalyticsSDK.GAProgressionStatus.Complete, "ENDLESS_" + Player.Instance.Track), GameAnalyticsSDK.GameAnalytics.ProgressionEvents);
        Assert.Contains(Facebook.Unity.FB.LoggedEvents, e => e.logEvent == $"ROAD_{Player.Instance.Track:D4}");
        Click("GameStateEnd.OnGoMain");
        Wait(3);
        // For the ranking, the test checks only that opening it raises no error.
        Click("UIReady.OnRanking");
        NoErrors();
    }

    [Fact]
    public void RequestsSendHttpAndSortAnswersBySuccess()
    {
        ToReadyScreen();
        // Next's upper bound is exclusive, so the port falls in 20000–39999.
        var port = new System.Random().Next(20000, 40000);
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var bodies = new List<string>();
        // A background server records the method, the X-Test header and the body of each request,
        // and answers with the status code named by its path, so "/204" gets 204.
        _ = Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                // Stop makes GetContext throw, which ends the loop.
                try { c = listener.GetContext(); } catch { return; }
                using (var r = new System.IO.StreamReader(c.Request.InputStream)) lock (bodies) bodies.Add(c.Request.HttpMethod + " " + c.Request.Headers["X-Test"] + " " + r.ReadToEnd());
                c.Response.StatusCode = int.Parse(c.Request.Url.AbsolutePath.Trim('/'));
                c.Response.Close();
            }
        });
        var results = new List<string>();
        Action<UnityWebRequest> ok(string n) => r => results.Add(n + " ok " + r.responseCode);
        Action<UnityWebRequest> err(string n) => r => results.Add(n + " error " + r.responseCode);
        var url = $"http://127.0.0.1:{port}/";
        var headers = new Dictionary<string, string> { ["X-Test"] = "h" };
        Requests.Get(url + "200", headers, ok("get"), err("get"));
        Requests.Post(url + "204", new Dictionary<string, string> { ["a"] = "1" }, null, ok("post"), err("post"));
        Requests.PostJson(url + "500", "{\"b\":2}", null, ok("json"), err("json"));
        Requests.Get(url + "201", null, ok("created"), err("created"));
        for (int i = 0; i < 100 && results.Count < 4; i++) { Wait(0.05f); System.Threading.Thread.Sleep(20); }
        listener.Stop();
        // Answers come back in any order, so the results are sorted; 201 lands in the error
        // callback, while 200 and 204 count as success.
        Assert.Equal(new[] { "created error 201", "get ok 200", "json error 500", "post ok 204" }, results.OrderBy(s => s));
        Assert.Contains("GET h ", bodies);
        // The form post carries no X-Test header, which leaves two spaces before its body "a=1";
        // the JSON body is sent as given.
        Assert.Contains("POST  a=1", bodies);
        Assert.Contains("POST  {\"b\":2}", bodies);
        NoErrors();
    }

    [Fact]
    public void BackKeyOnReadyScreenExitsThroughTheAndroidBridge()
    {
        ToReadyScreen();
        // Escape on the ready screen asks the engine to quit.
        Program.Run(new[] { "key", "Escape" });
        Assert.True(Engine.QuitRequested);
        NoErrors();
    }
}
