// Test helpers: each test starts the game from a clean engine, as the host does, and drives it by the host's commands.
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        // The game keeps some state in statics across scene loads; a new install starts without it.
        GameInfo.PlayCount = 0;
        GameInfo.TryChallengeCounter = 0;
        GameInfo.ShowBanner = true;
        GameInfo.IsShowWheelOfFortune = false;
        GameController.bInited = GameController.bBeginImmediately = GameController.bBeginRaceImmediately = GameController.bShowChallenge = false;
        GameStateReady.bShowFade = false;
        UIChallenge.prevStageId = 0;
        StageModeManager.bClearLastGame = false;
        var iap = typeof(DalmevanSauce).Assembly.GetType("Dalmevan.Sauce.Internal.IAP.DalmevanIAP");
        iap.GetField("_purchaseDelegate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Scenes.Register();
        Engine.LoadScene("Ready");
    }

    protected static void Wait(float seconds) => Engine.Run(seconds);
    protected static object Click(string target, params string[] args) => Program.Click(target, args);
    protected static string Show() => Program.Show();
    protected static void Press(float x) => Program.Run(new[] { "press", x.ToString(System.Globalization.CultureInfo.InvariantCulture) });
    protected static void Move(float x) => Program.Run(new[] { "move", x.ToString(System.Globalization.CultureInfo.InvariantCulture) });
    protected static void Release() => Program.Run(new[] { "release" });

    /// <summary>Loads "Ready", waits for "Main" and the ready screen.</summary>
    protected static void ToReadyScreen()
    {
        Wait(5);
        Assert.Equal("Main", Engine.ActiveScene);
        Assert.True(UI.Instance.ready.gameObject.activeSelf);
    }

    protected static void NoErrors() => Assert.Empty(Engine.Errors);
}
