// Scene "Ready": the loading screen, the SDK and the managers that survive reloads, with their prefabs.
using System.Linq;
using Dalmevan.Sauce.Internal.GDPR;
using Dreamteck.Splines;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// This array runs in parallel with tints: index 0 to 3 is Red, Green, Yellow, Purple. The
    /// order decides which prefab fills ballRed to ballPurple and which fills slots 1 to 4 of every
    /// skin.
    /// </summary>
    static readonly string[] colours = { "Red", "Green", "Yellow", "Purple" };
    static readonly Color[] tints = { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.8f, 0.3f), new Color(0.95f, 0.85f, 0.2f), new Color(0.6f, 0.3f, 0.8f) };

    static void BuildReady()
    {
        // One SDK object carries DalmevanSauceBehaviour, Requests and IAPPurchase together.
        var sdk = Obj("DalmevanSauce");
        Add<DalmevanSauceBehaviour>(sdk);
        Add<Requests>(sdk);
        Add<IAPPurchase>(sdk);

        var rc = Obj("ReadyController", ui: true);
        // The new loading screen is a child of ReadyController, created inactive.
        Add<ReadyController>(rc, r => r.newLoadingScreen = Obj("newLoadingScreen", rc.transform, active: false));

        BuildStageManager();
        BuildObjectManager();
        BuildSkinManager();
        BuildRoadManager();
        Add<SoundFx>(Obj("SoundFx"), s =>
        {
            // Clips makes three AudioSource children named n1 to n3, such as ballGreen1 to
            // ballGreen3. Only red, green and yellow get a set; purple gets none.
            AudioSource[] Clips(string n) => Enumerable.Range(1, 3).Select(i => Obj(n + i, s.transform).AddComponent<AudioSource>()).ToArray();
            s.ballGreen = Clips("ballGreen"); s.ballRed = Clips("ballRed"); s.ballYellow = Clips("ballYellow");
        });
        FillScene();
    }

    static void BuildSkinManager()
    {
        // For each colour this makes a pickup such as RedSphere, a jump box such as Jump_Box_Red
        // and a combo such as RedCombo, each tagged with its colour name.
        var ballPrefabs = colours.Select((c, i) => Pickup(c + "Sphere", c)).ToArray();
        var jumpBoxes = colours.Select(c => JumpBox("Jump_Box_" + c, c)).ToArray();
        var combos = colours.Select(c => Pickup(c + "Combo", c)).ToArray();
        // BallLR and ComboLR are assets holding one prefab per colour field, taken in the order of
        // colours.
        var ballLR = Asset(Add<BallLR>(Obj("BallLR"), b => { b.ballRed = ballPrefabs[0]; b.ballGreen = ballPrefabs[1]; b.ballYellow = ballPrefabs[2]; b.ballPurple = ballPrefabs[3]; })).gameObject;
        var comboLR = Asset(Add<BallLR>(Obj("ComboLR"), b => { b.ballRed = combos[0]; b.ballGreen = combos[1]; b.ballYellow = combos[2]; b.ballPurple = combos[3]; })).gameObject;
        var mats = colours.Select((c, i) => Mat(c, tints[i])).ToArray();
        // A player ball has a MeshRenderer on itself and on a child named Mesh. There is one per
        // colour, PlayerBallRed to PlayerBallPurple, in slot order.
        GameObject PlayerBall(string n) { var g = Obj(n); g.AddComponent<MeshRenderer>(); Obj("Mesh", g.transform).AddComponent<MeshRenderer>(); return Asset(g); }
        var playerBalls = colours.Select(c => PlayerBall("PlayerBall" + c)).ToArray();

        // All skins share the same materials, prefabs and background tints; only number, name,
        // icons and the hidden flag differ. Skins 25 to 30 are hidden, so Skin 27 is hidden and
        // Skin 31 is not.
        SkinInfo Skin(int n) => Asset(Add<SkinInfo>(Obj("Skin" + n), s =>
        {
            s.skinNumber = n; s.skinName = "Skin " + n; s.skinType = SkinType.Material; s.isHiddenSkin = n >= 25 && n <= 30;
            // The locked icon is a separate sprite with "-locked" added, such as skin7-locked.
            s.icon = new Sprite { name = "skin" + n }; s.iconNew = s.icon; s.iconNewD = new Sprite { name = "skin" + n + "-locked" };
            (s.mat1, s.mat2, s.mat3, s.mat4) = (mats[0], mats[1], mats[2], mats[3]);
            (s.ball1, s.ball2, s.ball3, s.ball4) = (ballPrefabs[0], ballPrefabs[1], ballPrefabs[2], ballPrefabs[3]);
            (s.jumpbox1, s.jumpbox2, s.jumpbox3, s.jumpbox4) = (jumpBoxes[0], jumpBoxes[1], jumpBoxes[2], jumpBoxes[3]);
            (s.combo1, s.combo2, s.combo3, s.combo4) = (combos[0], combos[1], combos[2], combos[3]);
            s.comboLR = comboLR; s.ballLR = ballLR;
            (s.playerBall, s.playerBall_Green, s.playerBall_Yellow, s.playerBall_Purple) = (playerBalls[0], playerBalls[1], playerBalls[2], playerBalls[3]);
            (s.bgColor1, s.bgColor2, s.bgColor3, s.bgColor4) = (tints[0], tints[1], tints[2], tints[3]);
        }));

        // Makes Skin1 to Skin36. skinList takes the first 30, and skinTestList holds all 36.
        var skins = Enumerable.Range(1, 36).Select(Skin).ToArray();
        Add<SkinManager>(Obj("SkinManager"), m => { m.skinList = skins.Take(30).ToArray(); m.skinTestList = skins; });
    }

    static void BuildRoadManager()
    {
        // Builds fifteen roads, each with five white materials, such as road3-1 to road3-5 for
        // Road3.
        var roads = Enumerable.Range(1, 15).Select(n => Asset(Add<RoadInfo>(Obj("Road" + n), r =>
        {
            r.icon = new Sprite { name = "road" + n };
            (r.road1, r.road2, r.road3, r.road4, r.road5) = (Mat($"road{n}-1", Color.white), Mat($"road{n}-2", Color.white), Mat($"road{n}-3", Color.white), Mat($"road{n}-4", Color.white), Mat($"road{n}-5", Color.white));
        }))).ToArray();
        Add<RoadManager>(Obj("RoadManager"), m => m.roadList = roads);
    }

    /// <summary>A coloured ball: touching it with the same colour gains it, with another colour kills.</summary>
    static GameObject Pickup(string name, string tag)
    {
        // The tag is the colour name itself, the same strings the racer's sphere is tagged with.
        var go = Obj(name, tag: tag);
        Box<BoxCollider>(go);
        go.AddComponent<MeshRenderer>();
        Add<AreaGimmickTrigger>(go);
        Add<Ball>(go);
        return Asset(go);
    }

    static GameObject JumpBox(string name, string tag)
    {
        // A jump box carries Platform and a box sized by Box with 1.2, 1 and 2, tagged with its
        // colour.
        var go = Obj(name, tag: tag);
        Box<BoxCollider>(go, 1.2f, 1, 2);
        go.AddComponent<MeshRenderer>();
        Add<Platform>(go);
        return Asset(go);
    }

    /// <summary>
    /// Unlike Pickup and JumpBox, this does not call Asset, so each caller decides: ObstacleModel
    /// and Obstacle go through Asset, while CubeL and CubeR become children of the gate.
    /// </summary>
    static GameObject Killer(string name)
    {
        var go = Obj(name, tag: "Obstacle");
        Box<BoxCollider>(go, 1, 2, 1);
        go.AddComponent<MeshRenderer>();
        Add<AreaGimmickTrigger>(go);
        return go;
    }

    static void BuildObjectManager()
    {
        // Fx makes an object with one component of each given type and passes it through Asset,
        // such as FxSplash with ParticleSystem and MeshRenderer.
        GameObject Fx(string name, params System.Type[] types) { var g = Obj(name); foreach (var t in types) g.AddComponent(t); return Asset(g); }
        var fxPoint = Obj("FxPoint", ui: true);
        Add<FxGainStar>(fxPoint);
        // The word pickup is tagged WordObject and carries the letter A. WordLR and ObjectManager
        // both hold this same object.
        var wordObject = Obj("WordObject", tag: "WordObject");
        Box<BoxCollider>(wordObject);
        Add<AreaGimmickTrigger>(wordObject);
        Add<WordObject>(wordObject, w => w.character = "A");
        Add<Ball>(wordObject);
        Asset(wordObject);
        // CoinLR is the parent. Its child Coin carries the collider and the Coin component, and
        // CoinLR.obj points at that child.
        var coin = Obj("CoinLR");
        var coinObj = Obj("Coin", coin.transform);
        Box<BoxCollider>(coinObj);
        Add<Coin>(coinObj);
        Add<CoinLR>(coin, c => c.obj = coinObj);
        // AvoidArea's component and collider sit on its child Area; ObjectManager receives the
        // parent.
        var area = Obj("AvoidArea");
        var areaChild = Obj("Area", area.transform);
        Box<BoxCollider>(areaChild, 6, 2, 4);
        Add<AvoidArea>(areaChild);
        var gate = Obj("GateLR", tag: "GateLR");
        // SetParent with false keeps each cube's local position, rotation and scale, so the cubes
        // sit relative to the gate.
        Add<Gate>(gate, g => { g.gate = Obj("Gate", gate.transform); g.gate.AddComponent<MeshRenderer>(); g.cubeL = Killer("CubeL"); g.cubeR = Killer("CubeR"); g.cubeL.transform.SetParent(gate.transform, false); g.cubeR.transform.SetParent(gate.transform, false); });
        var gimmick = Obj("AreaGimmick", tag: "Gimmick");
        var gimmickObj = Obj("Area", gimmick.transform);
        // The area's renderer gets two fresh materials.
        gimmickObj.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
        Box<BoxCollider>(gimmickObj, 2.8f, 2, 1);
        Add<AreaGimmickTrigger>(gimmickObj);
        Add<Ball>(gimmickObj);
        Add<AreaGimmick>(gimmick, g => g.obj = gimmickObj);
        var dash = Obj("Dash");
        Box<BoxCollider>(dash, 1, 1, 4);   // deep enough that a ball at 125 a second meets it in a physics step
        Add<Dash>(dash);
        var obstacleLR = Obj("ObstacleLR", tag: "ObstacleLR");
        Add<ObstacleLR>(obstacleLR, o => o.prefab = Asset(Killer("ObstacleModel")));
        var wordLR = Obj("WordLR", tag: "WordLR");
        Add<WordLR>(wordLR, w => { w.wordObject = wordObject; w.character = "A"; });

        // ObjectManager receives the objects built above. wordObject goes in as it is; the rest go
        // through Asset or Fx.
        Add<ObjectManager>(Obj("ObjectManager"), m =>
        {
            m.dash = Asset(dash);
            m.fxSplash = Fx("FxSplash", typeof(ParticleSystem), typeof(MeshRenderer));
            m.fxBallGlow = Fx("FxBallGlow", typeof(Animator), typeof(MeshRenderer));
            m.fxGlowParticle = Fx("FxGlowParticle", typeof(ParticleSystem), typeof(MeshRenderer));
            m.fxPoint = Asset(fxPoint);
            m.wordLR = Asset(wordLR);
            m.wordObject = wordObject;
            m.obstacleLR = Asset(obstacleLR);
            m.obstacle = Asset(Killer("Obstacle"));
            m.avoidArea = Asset(area);
            m.gateLR = Asset(gate);
            m.areaGimmick = Asset(gimmick);
            m.city = Fx("City", typeof(MeshRenderer));
            m.coin = Asset(coin);
        });
    }
}
