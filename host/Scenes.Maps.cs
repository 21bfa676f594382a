// The road: StageManager with its origin, the endless road pieces it copies, goal lines and minimaps.
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using UnityEngine;

public static partial class Scenes
{
    const float PieceLength = 240f;
    static GameObject levelJump;
    static GameObject[] goalLines;

    static void BuildStageManager()
    {
        var go = Obj("StageManager");
        levelJump = Obj("LevelJump");
        Box<BoxCollider>(levelJump, 8, 6, 6);
        levelJump.AddComponent<SplinePositioner>();
        Add<LevelJump>(levelJump);
        Asset(levelJump);
        goalLines = Enumerable.Range(0, 5).Select(i =>
        {
            var g = Obj("GoalLine" + i);
            g.AddComponent<SplinePositioner>();
            Add<GoalLine>(g, l => { l.levelLine = Obj("Line", g.transform); l.levelLine.AddComponent<MeshRenderer>(); });
            return Asset(g);
        }).ToArray();
        var minimaps = Obj("Minimaps", go.transform);
        var minimap = Spline(Obj("Minimap1", minimaps.transform), new Vector3(0, 0, 0), new Vector3(0, 100, 0));
        var levels = new[] { Level1(), Level2(), Level3(), Level4(), Level5() };
        Add<StageManager>(go, m =>
        {
            m.originNormal = Origin("OriginNormal", go.transform);
            m.originTest = Origin("OriginTest", go.transform);
            m.origin = m.originNormal;
            m.minimaps = minimaps;
            m.minimapList = new[] { minimap };
            m.goalline = goalLines;
            m.guideArrow = Asset(Add<GuideArrow>(Obj("GuideArrow"))).gameObject;
            (m.endless_coin1_1, m.endless_coin1_2, m.endless_coin1_3, m.endless_coin1_4, m.endless_coin1_5) = (levels[0], levels[1], levels[2], levels[3], levels[4]);
            (m.endless_coinmore1_1, m.endless_coinmore1_2) = (levels[0], levels[1]);
            m.testMaps = levels.SelectMany(l => l).ToArray();
            m.newMainUICamera = Obj("NewMainUICamera", go.transform).AddComponent<Camera>();
            m.crossPromo = Obj("CrossPromo", go.transform, active: false);
        });
    }

    static SplineComputer Origin(string name, Transform parent)
    {
        var go = Obj(name, parent);
        var sc = Spline(go, new Vector3(0, 0, -100), new Vector3(0, 0, 0));
        Add<Map>(go, m => m.minimapId = 1);
        go.AddComponent<PathGenerator>().size = 4f;
        go.AddComponent<MeshRenderer>();
        return sc;
    }

    /// <summary>A road piece: a straight spline with its pickups as children named by pool key.</summary>
    static SplineComputer Piece(string name, params (float z, string[] lanes)[] rows)
    {
        var sc = Road(name, levelJump);
        foreach (var (z, lanes) in rows) Row(sc.transform, z, lanes);
        return Asset(sc);
    }

    /// <summary>A straight three-lane road, its level jump (or none) at the end; still to be filled and made a prefab.</summary>
    static SplineComputer Road(string name, GameObject jump)
    {
        var go = Obj(name);
        var sc = Spline(go, new Vector3(0, 0, 0), new Vector3(0, 0, PieceLength / 2), new Vector3(0, 0, PieceLength));
        go.AddComponent<PathGenerator>().size = 4f;
        go.AddComponent<MeshRenderer>();
        Add<Map>(go, m => { m.minimapId = 1; m.laneCount = 3; m.levelJumpPrefab = jump; });
        return sc;
    }

    static readonly float[] laneX = { -1.2f, 0f, 1.2f };
    static readonly Dictionary<char, string> colourOf = new Dictionary<char, string> { ['R'] = "Red", ['G'] = "Green", ['Y'] = "Yellow", ['P'] = "Purple" };

    // Lane codes: R/G/Y/P a ball of that colour, JR/JG/JY/JP a jump box, C a coin, X an obstacle, D a dash pad, d a dash pad
    // left off (the lane a race AI takes when it misses the pad), GATE a gate. A row's balls, jump boxes or dash pads stand in
    // a tagged group placed on the spline: the race AI steers by these groups.
    static void Row(Transform map, float z, string[] lanes)
    {
        if (lanes[0] == "GATE")
        {
            var gate = At(Obj("GateLR", map, tag: "GateLR"), 0, 0, z);
            // Markers carry only the settings Map.Init copies; they are not filled.
            var g = gate.AddComponent<Gate>();
            {
                foreach (var part in new[] { "Gate", "CubeL", "CubeR" }) Obj(part, gate.transform).AddComponent<MeshRenderer>();
                (g.gate, g.cubeL, g.cubeR) = (gate.transform.GetChild(0).gameObject, gate.transform.GetChild(1).gameObject, gate.transform.GetChild(2).gameObject);
                g.moveDuration = 0;
            }
            return;
        }
        GameObject group = null;
        for (int i = 0; i < 3; i++)
        {
            string code = lanes[i];
            if (code == null) continue;
            if (code == "C") { var coin = At(Obj("CoinLR", map), laneX[i], 0, z).AddComponent<CoinLR>(); coin.widthPosition = i - 1; coin.moveDuration = 0; continue; }
            if (code == "X") { At(Obj("Obstacle", map), laneX[i], 0, z); continue; }
            bool jump = code[0] == 'J', dash = code == "D" || code == "d";
            group ??= Group(map, z, jump ? "JumpBoxGroup" : dash ? "DashGroup" : "BallGroup");
            if (dash) { At(Obj("Dash", group.transform, active: code == "D"), laneX[i], 0, 0); continue; }
            var colour = colourOf[code[code.Length - 1]];
            At(Obj((jump ? "Jump_Box_" + colour : colour + "Sphere") + " (" + i + ")", group.transform), laneX[i], 0, 0);
        }
    }

    static GameObject Group(Transform map, float z, string tag)
    {
        var group = At(Obj(tag, map, tag: tag), 0, 0, z);
        var at = group.AddComponent<SplinePositioner>();
        at.computer = map.GetComponent<SplineComputer>();
        at.SetPercent(z / PieceLength);
        return group;
    }

    static string[] L(params string[] lanes) => lanes;

    // The player starts red. Level 1 can be ridden straight; later levels need steering.
    static SplineComputer[] Level1() => new[] { Piece("Endless1", (40, L("R", "R", "R")), (80, L(null, "C", null)), (120, L("JG", "JG", "JG")), (160, L("G", "G", "G")), (200, L("R", "G", "R"))) };
    static SplineComputer[] Level2() => new[] { Piece("Endless2", (40, L("R", "R", "G")), (90, L("C", "C", "C")), (140, L("JR", "JR", "JR")), (190, L("R", "R", "R"))) };
    static SplineComputer[] Level3() => new[] { Piece("Endless3", (40, L("JR", "JR", "JR")), (80, L("R", "R", "R")), (120, L("C", null, "C")), (160, L(null, "X", null)), (200, L("R", "R", "R"))) };
    static SplineComputer[] Level4() => new[] { Piece("Endless4", (40, L("JY", "JY", "JY")), (80, L("Y", "Y", "Y")), (120, L("GATE", null, null)), (170, L("D", "D", "D")), (210, L("Y", "R", "Y"))) };
    static SplineComputer[] Level5() => new[] { Piece("Endless5", (40, L("JP", "JP", "JP")), (80, L("P", "P", "P")), (130, L("C", "C", "C")), (180, L("R", "P", "R"))) };
}
