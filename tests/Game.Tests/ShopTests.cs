/*
 * Tests the ready screen's collection menus from the player's side. Saved PlayerPrefs values are
 * set before the ready screen opens, buttons are clicked by name, and the effect is read back from
 * the UI, the saved prefs and the player's ball. Skins and roads unlock by stats such as best
 * score, games played, revives used and play days; tails are bought with coins; the wheel of
 * fortune appears every third game; the shop and the settings change coins, sound and vibration.
 * PlayOneGame advances games, days and unlock checks between the steps.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Skins, roads, tails, the wheel of fortune, the shop popup and the settings, from the ready screen (host/Scenes.Shop.cs).
public class ShopTests : GameTest
{
    /// <summary>One endless game from the ready screen: start, die on level 2, back to the ready screen.</summary>
    static void PlayOneGame()
    {
        Click("GameStateReady.End");
        // The tutorial appears only on the first start, so it is dismissed only when shown.
        if (UI.Instance.tutorial.gameObject.activeSelf) Click("UITutorial.OnOk");
        // Eight seconds is enough to die on level 2 of the endless road.
        Wait(8);
        Assert.True(GameController.Instance.IsEnd());
        Click("GameStateEnd.OnGoMain");
        Wait(2);
        Assert.True(UI.Instance.ready.gameObject.activeSelf);
    }

    /// <summary>
    /// The condition popup is shared by skins, roads and tails.
    /// </summary>
    static UISkinConditionPopup Popup => UI.Instance.skinPopup;

    [Fact]
    public void NewShopSkinScreenShowsConditionsAndLeavingAppliesTheChosenSkin()
    {
        // A best score of 40 against skin 3's goal of 100 gives the popup's 40 of 100 and a gauge
        // filled to 0.4.
        PlayerPrefs.SetInt("BestScore", 40);
        ToReadyScreen();
        // The NEW_SHOP cohort reloads the scene; five seconds lets the ready screen return before
        // the skins are opened.
        Click("UIABTest.OnChangeABTest", "NEW_SHOP");
        Wait(5);
        Click("UIReady.OnBalls");
        var screen = UI.Instance.skinNew;
        Assert.True(screen.gameObject.activeSelf);
        // The new screen holds 24 skin buttons and 6 daily ones.
        Assert.Equal(24, screen.skinBtns.Count);
        Assert.Equal(6, screen.dailyBtns.Count);
        Click("UISkinNewButton[3].OnSelect");                 // skin 3: reach 100 points
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Equal(("达到 100 点", "40", "100"), (Popup.desc.text, Popup.count.text, Popup.max.text));
        Assert.Equal(0.4f, Popup.gauge.fillAmount, 3);
        Click("UISkinConditionPopup.OnNo");
        Wait(0.5f);
        Click("UISkinNewButton[2].OnSelect");                 // skin 2 is free
        Assert.Equal(2, screen.skinId);
        Assert.Equal(1, SkinManager.Instance.skinId);          // applied only on leaving
        // Leaving saves SKINID 2, loads skin 2's info, gives the player that skin's first material
        // as red and puts the skin model under the sphere.
        Click("UISkinNew.OnExit");
        Wait(2);
        Assert.Equal(2, PlayerPrefs.GetInt("SKINID", 0));
        Assert.Equal(2, SkinManager.Instance.curSkinInfo.skinNumber);
        Assert.Equal(SkinManager.Instance.curSkinInfo.mat1, Player.Instance.red);
        Assert.Equal(Player.Instance.sphere.transform, Player.Instance.ballskin.transform.parent);
        NoErrors();
    }

    [Fact]
    public void LockedSkinsShowTheProgressOfTheirOwnStat()
    {
        // Five games played and two revives used are the counts that the popups for skins 7 and 12
        // show.
        PlayerPrefs.SetInt("PLAYGAMES", 5);
        PlayerPrefs.SetInt("USEREVIVE", 2);
        ToReadyScreen();
        Click("UIReady.OnBalls");
        Assert.True(UI.Instance.skin.gameObject.activeSelf);
        Click("UISkinButton[7].OnSelect");
        Assert.Equal(("玩 20 局游戏", "5"), (Popup.desc.text, Popup.count.text));
        Click("UISkinButton[12].OnSelect");
        Assert.Equal(("使用 3 复活机会", "2"), (Popup.desc.text, Popup.count.text));
        Click("UISkinButton[26].OnSelect");                    // hidden: the day it comes on
        Assert.Equal("第 2 天", Popup.hiddenDesc.text);
        // A hidden skin shows only its day, with no progress gauge.
        Assert.False(Popup.gaugeBg.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void AMetConditionIsToldByTheAlarmPopupThenByTheBannerOnceTheSkinScreenWasVisited()
    {
        // 150 beats skin 3's goal of 100, so the alarm popup opens on the ready screen with skin
        // 3's icon.
        PlayerPrefs.SetInt("BestScore", 150);
        ToReadyScreen();
        var alarm = UI.Instance.skinAlarmPopupTest;
        Assert.True(alarm.gameObject.activeSelf);
        Assert.Equal(SkinManager.Instance.GetSkinInfo(3).icon, alarm.icon.sprite);
        Click("UISkinConditionPopup.OnYes");
        Wait(0.5f);
        Assert.True(UI.Instance.skin.gameObject.activeSelf);   // yes opens the skins
        // Yes opens the skin screen, which saves VISIT_SKIN as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("VISIT_SKIN", 0));

        PlayerPrefs.SetInt("BestScore", 250);                  // skin 4 on the next ready screen
        PlayOneGame();
        // With the skin screen visited, the next unlock, skin 4 at 250, is announced by the banner
        // instead of the alarm popup.
        Assert.True(UI.Instance.noticeBanner.gameObject.activeSelf);
        Assert.Equal("解锁新的皮肤!", UI.Instance.noticeBanner.text.text);
        Assert.Equal(SkinManager.Instance.GetSkinInfo(4).icon, UI.Instance.noticeBanner.imgSkin.sprite);
        Assert.False(UI.Instance.skinAlarmPopupTest.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void ANewPlayDayUnlocksTheNextHiddenSkinAndTheSkinScreenShowsItsPopup()
    {
        // These prefs describe a player with one play day, that day's skin gained and shown, skin
        // 25 unlocked and the skin screen visited.
        PlayerPrefs.SetInt("PLAYDAYS", 1);
        PlayerPrefs.SetInt("GAINED_DAILYSKIN", 1);
        PlayerPrefs.SetInt("POPUP_DAILYSKIN", 1);
        PlayerPrefs.SetInt("UNLOCKEDSKIN_25", 1);
        PlayerPrefs.SetInt("VISIT_SKIN", 1);
        // Yesterday's date makes the next game count as a new play day.
        PlayerPrefs.SetString("PLAYDAYS_TIMESTAMP", System.DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy"));
        ToReadyScreen();
        // Skin 26 is still locked before the game.
        Assert.False(SkinManager.Instance.GetTable(26).IsUnlocked());
        PlayOneGame();
        // The game moves PLAYDAYS and GAINED_DAILYSKIN to 2, which unlocks skin 26.
        Assert.Equal(2, PlayerPrefs.GetInt("PLAYDAYS", 0));
        Assert.Equal(2, PlayerPrefs.GetInt("GAINED_DAILYSKIN", 0));
        Assert.True(SkinManager.Instance.GetTable(26).IsUnlocked());
        Click("UIReady.OnBalls");
        Wait(0.5f);
        var popup = UI.Instance.dailyHiddenSkinPopup;
        Assert.True(popup.gameObject.activeSelf);
        // Opening the skins shows the daily popup once and raises POPUP_DAILYSKIN to 2; the
        // popup's second slot holds skin 26's icon.
        Assert.Equal(2, PlayerPrefs.GetInt("POPUP_DAILYSKIN", 0));
        Assert.Equal(SkinManager.Instance.GetSkinInfo(26).icon, popup.skin[1].transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite);

        PlayOneGame();                                         // the same day again: nothing more
        // The timestamp now holds today, so the day count stays the same and the next hidden skin,
        // 27, stays locked.
        Assert.Equal(2, PlayerPrefs.GetInt("PLAYDAYS", 0));
        Assert.False(SkinManager.Instance.GetTable(27).IsUnlocked());
        NoErrors();
    }

    [Fact]
    public void RoadsUnlockByTheirConditionsAndTheChosenRoadColoursThePieces()
    {
        // Two play days unlock road 7; they also trigger the hidden-skin alarm, which is dismissed
        // first.
        PlayerPrefs.SetInt("PLAYDAYS", 2);
        ToReadyScreen();
        Click("UISkinConditionPopup.OnNo");                    // the hidden skins' alarm
        Click("UIReady.OnRoads");
        Assert.True(UI.Instance.road.gameObject.activeSelf);
        Assert.Equal("2", UI.Instance.road.curCount.text);      // road 1 and road 7 (two play days)
        Click("UIRoadButton[2].OnSelect");
        // Road 2 is locked, so its popup shows its condition.
        Assert.Equal("清空 1 经典的挑战", Popup.desc.text);
        Click("UIRoadButton[7].OnSelect");
        Click("UIRoad.OnExit");
        Wait(0.5f);
        Assert.False(UI.Instance.road.gameObject.activeSelf);
        Assert.Equal(7, PlayerPrefs.GetInt("ROADID", 0));
        // Road ids start at 1 and the list starts at 0, so road 7 is roadList[6].
        var road = RoadManager.Instance.roadList[6];
        var pieces = Engine.FindAll(typeof(Map), false).Select(m => m.GetComponent<MeshRenderer>()).ToList();
        Assert.NotEmpty(pieces);
        // Every Map piece that was found uses road 7's road1 material.
        Assert.All(pieces, r => Assert.Equal(road.road1, r.sharedMaterial));
        NoErrors();
    }

    [Fact]
    public void TailsAreBoughtWithCoinsAtTenTimesTheirPriceAndPutOnTheBall()
    {
        // 150 coins is enough for tail 2 but not for tail 10.
        PlayerPrefs.SetInt("Coin", 150);
        ToReadyScreen();
        Click("UIReady.OnRoads");
        Click("UIRoad.OnTail");
        var tail = UI.Instance.tail;
        Assert.True(tail.gameObject.activeSelf);
        // There are twelve tail buttons, with the shown prices running from 100 on the second to
        // 1000 on the last.
        Assert.Equal(12, tail.content.transform.childCount);
        Assert.Equal("100", tail.content.transform.GetChild(1).GetComponent<UITailButton>().price.text);
        Assert.Equal("1000", tail.content.transform.GetChild(11).GetComponent<UITailButton>().price.text);

        Click("UITailButton[10].OnSelect");
        Click("UISkinConditionPopup.OnYes");
        Wait(0.5f);
        // Tail 10 costs more than 150, so confirming shows the not-enough-coins notice and leaves
        // the coins at 150.
        Assert.Equal("没有足够的金币。", UI.Instance.noticePopup.text.text);
        Assert.Equal(150, GameInfo.Instance.Coin);
        // MsgBox.OnYes closes the notice before the next pick.
        Click("MsgBox.OnYes");
        Wait(0.5f);

        Click("UITailButton[2].OnSelect");
        Assert.True(UI.Instance.buySkinPopup.gameObject.activeSelf);
        Click("UISkinConditionPopup.OnYes");
        Wait(0.5f);
        // 150 − 100 = 50, so tail 2 costs 100; it is saved as unlocked and becomes the selected
        // tail.
        Assert.Equal(50, GameInfo.Instance.Coin);
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKEDTAIL_2", 0));
        Assert.Equal(2, tail.curId);
        Click("UITail.OnExit");
        Wait(0.5f);
        // Leaving saves TAILID 2 and attaches that tail's model under the player's tail.
        Assert.Equal(2, PlayerPrefs.GetInt("TAILID", 0));
        Assert.Contains(Player.Instance.tail.GetComponentsInChildren<Transform>(true), t => t.name == "TailModel2(Clone)");
        NoErrors();
    }

    [Fact]
    public void EveryThirdGameTheWheelStopsOnARewardByTheRates()
    {
        ToReadyScreen();
        PlayOneGame();
        PlayOneGame();
        // Two games are not enough; the wheel opens at the end of the third.
        Assert.False(UI.Instance.wheelOfFortune.gameObject.activeSelf);
        PlayOneGame();
        var wheel = UI.Instance.wheelOfFortune;
        Assert.True(wheel.gameObject.activeSelf);
        int coins = GameInfo.Instance.Coin;

        void Spin(int only)
        {
            // Only the slot under test gets a nonzero rate, so the draw is forced onto it.
            for (int i = 0; i < wheel.rewardInfos.Length; i++) wheel.rewardInfos[i].rate = i == only ? 1 : 0;
            // After 2.5 s of spinning the tap-to-stop panel is up.
            Wait(2.5f);
            Assert.True(wheel.panelTapToStop.activeSelf);
            Click("UIWheelOfFortune.OnTouchToStop");
            Wait(2);
            // The wheel's angle plus the slot's own angle, modulo 360, is within 1° of 0 when the
            // slot sits under the pointer; a slot at 60° needs the wheel at 300°.
            float z = (wheel.wheel.transform.localEulerAngles.z + wheel.rewardInfos[only].obj.transform.localEulerAngles.z) % 360f;
            Assert.True(z < 1f || z > 359f, "the drawn slot stops under the pointer: " + z);
        }
        // Slot 3 pays 50 coins, shown on the ready screen and in the notice.
        Spin(3);                                               // 50 coins
        Assert.Equal(coins + 50, GameInfo.Instance.Coin);
        Assert.Equal((coins + 50).ToString(), UI.Instance.ready.textCoin.text);
        Assert.Equal("获得 50 金币", UI.Instance.noticePopup.text.text);
        Click("MsgBox.OnYes");
        Wait(0.5f);
        // Closing the notice also closes the wheel.
        Assert.False(wheel.gameObject.activeSelf);

        // Show reopens the wheel without three more games.
        Click("UIWheelOfFortune.Show");
        Spin(5);                                               // the last slot: 2 revive lives
        // Revive lives start at 0, so slot 5's 2 lives leave exactly 2.
        Assert.Equal(2, GameInfo.Instance.ReviveLife);
        Assert.Equal("获得 2 生命", UI.Instance.noticePopup.text.text);
        NoErrors();
    }

    [Fact]
    public void ShopPopupGivesThirtyCoinsForARewardedVideo()
    {
        ToReadyScreen();
        Click("UIReady.OnShop");
        Assert.True(UI.Instance.shopPopup.gameObject.activeSelf);
        Click("UIShopPopup.On500CoinWithAd");
        // The rewarded video credits 30 coins, which are saved to the Coin pref and shown on the
        // ready screen.
        Assert.Equal(30, GameInfo.Instance.Coin);
        Assert.Equal(30, PlayerPrefs.GetInt("Coin", 0));
        Assert.Equal("30", UI.Instance.ready.textCoin.text);
        Assert.Equal("你得到30枚金币。", UI.Instance.noticePopup.text.text);
        NoErrors();
    }

    [Fact]
    public void SettingsTurnSoundAndVibrationOffAndTheGameFollows()
    {
        ToReadyScreen();
        var ready = UI.Instance.ready;
        // The settings list starts closed, and OnSetting opens and closes it.
        Assert.False(ready.settingAndroid[1].activeSelf);
        Click("UIReady.OnSetting");
        Assert.True(ready.settingAndroid[1].activeSelf && ready.settingAndroid[2].activeSelf);
        // The "True" argument turns each setting off, saving UseSound and UseVibrate as 0.
        Click("UIReady.OnSound", "True");
        Click("UIReady.OnVibrate", "True");
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("UseSound", 1), PlayerPrefs.GetInt("UseVibrate", 1)));
        int clicks = SoundFx.Instance.click.playCount;
        Click("UIReady.OnSetting");                            // closes the list, silently
        Assert.Equal(clicks, SoundFx.Instance.click.playCount);
        PlayOneGame();                                         // a coin and jump boxes on the way, no vibration
        // No vibration happened during the game, even though the ball passed a coin and jump
        // boxes.
        Assert.Equal(0, VibrationManager.Count);

        Click("UIReady.OnSound", "False");
        Click("UIReady.OnSetting");
        // Sound is on again, so toggling the settings list plays one click.
        Assert.Equal(clicks + 1, SoundFx.Instance.click.playCount);
        Click("UIReady.OnVibrate", "False");
        PlayOneGame();
        // Vibration is on again, so the same game vibrates.
        Assert.True(VibrationManager.Count > 0);
        NoErrors();
    }
}
