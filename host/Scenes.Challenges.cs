// Challenge scene data in "Main": each mode manager's stage maps, the race AI, the word letters, the stage-mode end and
// the challenge map's buttons. Every stage piece is short and straight: the centre lane is the way through (red balls,
// red jump boxes, letters, dash pads); a ball of another colour waits on the left, so steering left dies, and the right
// lane is empty, so steering right scores nothing (a timed stage runs out of time).
using System.Linq;
using Dreamteck.Splines;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static T Manager<T>() where T : Component => (T)StandIn.Engine.FindAll(typeof(T), true).First();

    static (float, string[])[] Rows(params string[] lanes) => Enumerable.Range(1, 11).Select(i => (i * 20f, lanes)).ToArray();

    static T Stage<T>(Component manager, string name, int speed, params SplineComputer[] pieces) where T : StageInfo
    {
        var s = Obj(name, manager.transform).AddComponent<T>();
        s.stageList = pieces;
        s.speed = speed;
        return s;
    }

    static partial void ChallengeData(UI ui)
    {
        var lane = Piece("StageLane", Rows("G", "R", null));
        var jumps = Piece("StageJumps", Rows("G", "JR", null));
        // Race: dash pads down the centre with the side lanes left off, a row of red balls and one of coins before the
        // first and the last pad. An AI starts its move to a row on passing the row before or on entering the piece, and
        // the move ends within a second, so no row is nearer than 100 to either; the last pad's boost runs out before the goal.
        var balls = Piece("RaceBalls", (20, L("R", "R", "R")), (50, L("C", "C", "C")), (140, L("d", "D", "d")));
        var dashes = Piece("RaceDashes", (100, L("d", "D", "d")), (200, L("d", "D", "d")));

        var classic = Manager<ClassicManager>();
        classic.stageList = Enumerable.Range(1, 15).Select(id => classic.GetInfo(id).type == 4 ? jumps : lane).ToArray();

        var speed = Manager<SpeedManager>();
        speed.stageList = Enumerable.Range(1, 15).Select(id =>
        {
            var s = Obj("SpeedStage" + id, speed.transform).AddComponent<SpeedStageInfo>();
            s.stageList = new[] { lane };
            return s;
        }).ToArray();

        var two = Manager<TwoTrackManager>();
        two.stageList = Enumerable.Range(1, 15).Select(id => Stage<StageInfo>(two, "TwoTrackStage" + id, 0, lane, lane)).ToArray();

        var stageMode = Manager<StageModeManager>();
        stageMode.stageList = Enumerable.Range(1, 10).Select(id => Stage<StageInfo>(stageMode, "Stage" + id, 65 + 5 * id, lane, lane)).ToArray();
        stageMode.stageEnd = Piece("StageEnd");

        // Word: the letters of the stage's word in the centre lane, one row each.
        var word = Manager<WordManager>();
        word.characters = Enumerable.Range('A', 26).Select(c => { var g = Obj(((char)c).ToString()); g.AddComponent<MeshRenderer>(); return Asset(g); }).ToArray();
        string[] words = { "RED", "BALL", "ROAD", "STAR", "GOLD", "BLUE", "JUMP", "FAST", "RACE", "WORD", "COLOR", "SPEED", "TRACK", "GREEN", "WORLD" };
        word.stageList = words.Select((w, i) =>
        {
            var s = Stage<WordStageInfo>(word, "WordStage" + (i + 1), 0, WordPiece("Word" + (i + 1), w));
            s.word = w;
            return s;
        }).ToArray();

        // Race: every stage the same five pieces; the AI racers steer onto their rows as their grades say.
        var race = Manager<RaceManager>();
        race.stageList = Enumerable.Range(1, 30).Select(id => Stage<StageInfo>(race, "RaceStage" + id, 65, balls, dashes, dashes, dashes, balls)).ToArray();
        race.aiPrefab = Asset(AIRacer());

        // The challenge map: a button per stage of the Classic, Speed, Word and Two-track tables, in that order, then the races.
        var map = ui.challengeMap;
        var scroll = Obj("Scroll", map.transform.GetChild(0), ui: true).AddComponent<ScrollRect>();
        scroll.viewport = (RectTransform)Obj("Viewport", scroll.transform).transform;
        scroll.content = (RectTransform)Obj("Content", scroll.viewport).transform;
        map.scrollRect = scroll;
        map.content = scroll.content.gameObject;
        int n = 0;
        UIChallengeMapButton Button(GameMode mode, int id, UIChallengeMapButton condition = null) =>
            Add<UIChallengeMapButton>(At(Obj($"{mode}{id}", scroll.content), 0, -100 * n++, 0), b => { b.mode = mode; b.stageNumber = id; b.conditionTargetBtn = condition; });
        map.buttons = new[] { GameMode.CLASSIC, GameMode.SPEED, GameMode.WORD, GameMode.TWOTRACK }
            .SelectMany(mode => Enumerable.Range(1, 15).Select(id => Button(mode, id))).ToArray();
        map.raceButtons = Enumerable.Range(1, 30).Select(id => Button(GameMode.RACE, id, map.buttons[id - 1])).ToArray();
    }

    static SplineComputer WordPiece(string name, string word)
    {
        var sc = Road(name, null);
        for (int i = 0; i < word.Length; i++)
        {
            float z = 30 + i * 40;
            Row(sc.transform, z, L("G", null, null));
            // A marker carries only what Map.Init copies onto the pooled WordObject.
            var letter = At(Obj("WordObject", sc.transform), 0, 0, z).AddComponent<WordObject>();
            letter.character = word.Substring(i, 1);
            letter.colorType = ColorType.RED;
        }
        return Asset(sc);
    }

    static AI AIRacer() => Racer<AI>("AI", a => a.textRank = Obj("Rank", a.transform).AddComponent<TextMeshPro>());
}
