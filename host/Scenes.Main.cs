// Scene "Main": camera, GameController with its states, GameLogic, GameInfo, the player, the mode managers and the UI.
using System.Linq;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Build order: camera and event system, the global objects, tails, modes and player, then
    /// GameController with its three state components, then the UI, which the challenge and shop
    /// data receive, and FillScene last.
    /// </summary>
    static void BuildMain()
    {
        var cam = Obj("Main Camera", tag: "MainCamera");
        cam.AddComponent<Camera>();
        cam.AddComponent<Animator>().enabled = false;
        Add<GrayScale>(cam, g => g.ScaleAmount = 0);
        Obj("EventSystem").AddComponent<EventSystem>();

        Add<GameInfo>(Obj("GameInfo"));
        Add<GameLogic>(Obj("GameLogic"));
        Add<dcUtil>(Obj("dcUtil"));
        BuildTails();
        BuildModes();
        BuildPlayer();
        var gc = Obj("GameController");
        Add<GameController>(gc);
        Add<GameStateReady>(gc);
        Add<GameStateInGame>(gc);
        Add<GameStateEnd>(gc);
        // UIABTest's panel is a child of its own object, created inactive.
        Add<UIABTest>(Obj("UIABTest"), a => a.panel = Obj("Panel", a.transform, active: false));
        var ui = BuildUI();
        // Both get the UI built just above. A partial method with no body anywhere makes its call
        // do nothing.
        ChallengeData(ui);
        ShopData(ui);
        FillScene();
    }

    // Scene data for the challenge modes (Scenes.Challenges.cs) and for the shops, lists and wheel (Scenes.Shop.cs).
    static partial void ChallengeData(UI ui);
    static partial void ShopData(UI ui);

    static void BuildTails()
    {
        // Builds twelve tails, Tail1 to Tail12. Each TailInfo gets an icon sprite named tail1 to
        // tail12 and its own model, and both go through Asset. TailManager receives them in that
        // order.
        var tails = Enumerable.Range(1, 12).Select(n => Asset(Add<TailInfo>(Obj("Tail" + n), t =>
        {
            t.icon = new Sprite { name = "tail" + n };
            t.tail = Asset(Obj("TailModel" + n));
        }))).ToArray();
        Add<TailManager>(Obj("TailManager"), m => m.list = tails);
    }

    /// <summary>
    /// The player is a racer with one extra child, BaseCamera, whose Camera is stored as
    /// baseCamera.
    /// </summary>
    static void BuildPlayer() => Racer<Player>("Player", p => p.baseCamera = Obj("BaseCamera", p.transform).AddComponent<Camera>());

    /// <summary>A racer (the player or an AI): it follows the spline; its ball is steered sideways, and the sphere
    /// under it, named PlayerSphere, carries the colour tag, the collider and the Rigidbody.</summary>
    static T Racer<T>(string name, System.Action<T> set) where T : Player
    {
        // The hierarchy is root, then Ball, then PlayerSphere, with SphereWhite beside
        // PlayerSphere under Ball. The SplineFollower sits on the root.
        var root = Obj(name);
        root.AddComponent<SplineFollower>();
        var ball = Obj("Ball", root.transform);
        // Every racer starts tagged Red, the first of the colour tags in Scenes.Ready;
        // Program.Show prints this tag as the colour.
        var sphere = Obj("PlayerSphere", ball.transform, tag: "Red");
        sphere.AddComponent<SphereCollider>().radius = 0.5f;
        sphere.AddComponent<Rigidbody>();
        // The shared fields are set before set(p) runs, so the caller's action can read ball or
        // sphere and add or overwrite fields.
        return Add<T>(root, p =>
        {
            p.ball = ball;
            p.sphere = sphere;
            p.sphere_white = Obj("SphereWhite", ball.transform);
            p.sphere_white.AddComponent<MeshRenderer>();
            set(p);
        });
    }

    static void BuildModes()
    {
        Add<ClassicManager>(Obj("ClassicManager"));
        Add<SpeedManager>(Obj("SpeedManager"));
        Add<RaceManager>(Obj("RaceManager"));
        Add<WordManager>(Obj("WordManager"));
        Add<TwoTrackManager>(Obj("TwoTrackManager"));
        Add<StageModeManager>(Obj("StageModeManager"));
    }

    /// <summary>
    /// Each screen is an inactive child of the canvas with an empty Panel child. Path later finds
    /// this Panel rather than making a second one, as for the end screen's Panel/PanelRevive.
    /// </summary>
    static T Page<T>(Transform ui, string name) where T : Component
    {
        var go = Obj(name, ui, active: false, ui: true);
        Obj("Panel", go.transform);
        return Add<T>(go);
    }

    static UI BuildUI()
    {
        var canvas = Obj("UI", ui: true);
        var t = canvas.transform;
        return Add<UI>(canvas, u =>
        {
            // Chained assignments alias several UI fields to one screen object; only the first
            // field name shows in Program.Show.
            u.ready = u.readyNew = u.ready_BestScoreUIClassic = Page<UIReady>(t, "ready");
            u.simpleReady = Page<UISimpleReady>(t, "simpleReady");
            u.ingame = Page<UIInGame>(t, "ingame");
            u.end = Page<UIEnd>(t, "end");
            u.revive = Page<UIRevive>(t, "revive");
            u.tutorial = Page<UITutorial>(t, "tutorial");
            u.pause = Page<UIPause>(t, "pause");
            u.skin = u.skinTest = Page<UISkin>(t, "skin");
            u.skinNew = Page<UISkinNew>(t, "skinNew");
            u.road = Page<UIRoad>(t, "road");
            u.tail = Page<UITail>(t, "tail");
            u.challenge = Page<UIChallenge>(t, "challenge");
            u.challengeReady = u.challengeReadyNew = Page<UIChallengeReady>(t, "challengeReady");
            u.challengeComplete = u.challengeCompleteNew = Page<UIChallengeComplete>(t, "challengeComplete");
            u.challengeFail = Page<UIChallengeFail>(t, "challengeFail");
            u.challengeMap = u.challengeMapMixed = u.challengeMap_Race = u.challengeMapNEW = Page<UIChallengeMap>(t, "challengeMap");
            u.fade = Page<UIFade>(t, "fade");
            // blockTouch is not a page: it is an inactive object with a Canvas and no Panel.
            u.blockTouch = Obj("blockTouch", t, active: false).AddComponent<Canvas>();
            u.effect = Page<UIEffect>(t, "effect");
            u.wheelOfFortune = Page<UIWheelOfFortune>(t, "wheelOfFortune");
            // noticePopup, msgPopup and ratePopup are three separate MsgBox screens, unlike the
            // aliased fields.
            u.noticePopup = Page<MsgBox>(t, "noticePopup");
            u.msgPopup = Page<MsgBox>(t, "msgPopup");
            u.ratePopup = Page<MsgBox>(t, "ratePopup");
            u.skinPopup = Page<UISkinConditionPopup>(t, "skinPopup");
            u.buySkinPopup = Page<UISkinConditionPopup>(t, "buySkinPopup");
            u.skinAlarmPopup = Page<UISkinConditionPopup>(t, "skinAlarmPopup");
            u.skinAlarmPopupTest = Page<UISkinConditionPopup>(t, "skinAlarmPopupTest");
            u.challengeStartPopup = Page<UIPopupChallengeStart>(t, "challengeStartPopup");
            u.challengeMapStartPopup = Page<UIPopupChallengeStart>(t, "challengeMapStartPopup");
            u.buyHeartPopup = Page<UIPopupBuyHeart>(t, "buyHeartPopup");
            u.buyCoinPopup = Page<UIPopupBuyCoin>(t, "buyCoinPopup");
            u.dailyHiddenSkinPopup = Page<UIPopupDailyHiddenSkin>(t, "dailyHiddenSkinPopup");
            u.tryChallengePopup = Page<UIPopupTryChallenges>(t, "tryChallengePopup");
            u.shopPopup = u.newShopPopup = Page<UIShopPopup>(t, "shopPopup");
            u.noticeBanner = Page<UINotice>(t, "noticeBanner");
            // The end screen's revive panel, hidden once the run's one revive is used.
            var revive = Path(u.end.transform, "Panel/PanelRevive").transform;
            u.end.panelRevive = revive.gameObject;
            u.end.buyReviveLife = Path(revive, "ImageBuyReviveHeart");
            // This adds only a Text component; no field keeps it.
            Path(revive, "ImageBuyReviveHeart/Button/Text").AddComponent<Text>();
            u.end.textCurrentReviveLife = Obj("textCurrentReviveLife", revive).AddComponent<Text>();
            u.end.btnRevive = Obj("btnRevive", revive).AddComponent<Button>();
            u.end.reviveTimer = Add<ActionRadial>(Obj("reviveTimer", revive));
            u.end.reviveByLife = Obj("reviveByLife", revive);
            u.end.reviveCoin = Obj("reviveCoin", revive);
            // The children that screens look up by path.
            Path(u.dailyHiddenSkinPopup.transform, "Box/Msg").AddComponent<Text>();
            // Shared prefix for the three buy-heart children below. Path makes Box and
            // ButtonBuyHeartWithCoin once, and the later calls reuse them.
            var box = "Box/ButtonBuyHeartWithCoin/";
            Path(u.shopPopup.transform, "Box/ButtonCoinWithAds/TextMeshPro Text").AddComponent<TMPro.TextMeshProUGUI>();
            Path(u.shopPopup.transform, box + "TextMeshPro Text").AddComponent<TMPro.TextMeshProUGUI>();
            Path(u.shopPopup.transform, box + "TextPrice (1)").AddComponent<Text>();
            Path(u.shopPopup.transform, box + "Image").AddComponent<Image>();
            Path(u.shopPopup.transform, box + "Image (1)").AddComponent<Image>();
        });
    }

    /// <summary>Makes the children along a path under a screen and returns the last one.</summary>
    static GameObject Path(Transform parent, string path)
    {
        // Each part is found under the current parent with Transform.Find and made only if
        // missing, so paths with a common prefix share those objects. After the loop, parent is
        // the last part.
        foreach (var part in path.Split('/')) parent = parent.Find(part) ?? Obj(part, parent).transform;
        return parent.gameObject;
    }
}
