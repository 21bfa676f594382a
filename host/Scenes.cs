// Builds the scenes the game loads by name, "Ready" and "Main", from the game's real components, as the
// scene files would. Art is a blank placeholder; the scene data each job needs is set plainly here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dreamteck.Splines;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    static readonly Assembly game = typeof(GameController).Assembly;
    static readonly List<Component> toFill = new List<Component>();
    static readonly List<(Component c, FieldInfo f)> deferred = new List<(Component, FieldInfo)>();

    // Fields the scene leaves empty on purpose: the code sets them, or tests them for null.
    static readonly HashSet<string> skip = new HashSet<string>
    {
        "Map.city", "Map.goalLine", "Map.minimap", "Map.levelJumpPrefab", "GameState.nextState", "Player.ballskin",
        "BallLR.avoidArea", "UIChallengeMapButton.conditionTargetBtn", "UISkinNewButton.info", "UIPopupChallengeStart.onYes",
    };

    public static void Register()
    {
        Engine.RegisterScene("Ready", BuildReady);
        Engine.RegisterScene("Main", BuildMain);
    }

    // ---- helpers ------------------------------------------------------------------------------------
    static GameObject Obj(string name, Transform parent = null, bool active = true, string tag = null, bool ui = false)
    {
        var go = ui || parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        go.SetActive(active);
        return go;
    }

    static GameObject At(GameObject go, float x, float y, float z) { go.transform.localPosition = new Vector3(x, y, z); return go; }

    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        toFill.Add(c);
        return c;
    }

    static T Box<T>(GameObject go, float x = 1, float y = 1, float z = 3) where T : Collider
    {
        var c = go.AddComponent<T>();
        if (c is BoxCollider b) b.size = new Vector3(x, y, z);
        if (c is SphereCollider s) s.radius = x;
        return c;
    }

    static Material Mat(string name, Color c) => new Material { name = name, color = c };

    /// <summary>Marks a finished object tree as a prefab: not in the scene, only instantiated.</summary>
    static T Asset<T>(T obj) where T : Object
    {
        var go = (obj as GameObject) ?? ((Component)(object)obj).gameObject;
        foreach (var c in go.GetComponentsInChildren<Component>(true).ToList()) if (toFill.Remove(c)) Fill(c, true);
        return Engine.MakePrefab(obj);
    }

    /// <summary>Gives every serialized field of a game script that the scene leaves empty a blank placeholder.</summary>
    static void Fill(Component c, bool inAsset)
    {
        for (var t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || skip.Contains(t.Name + "." + f.Name)) continue;
                var ft = f.FieldType;
                var v = f.GetValue(c);
                if (ft.IsArray) { if (v == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                if (!typeof(Object).IsAssignableFrom(ft) || (v is Object o && o != null)) continue;
                if (ft.Assembly == game && !inAsset) deferred.Add((c, f));
                else f.SetValue(c, Placeholder(ft, f.Name, c.transform, inAsset));
            }
    }

    static Object Placeholder(Type ft, string name, Transform parent, bool inAsset)
    {
        if (ft == typeof(Material)) return new Material { name = name };
        if (!typeof(Component).IsAssignableFrom(ft) && ft != typeof(GameObject)) { var a = (Object)Activator.CreateInstance(ft, true); a.name = name; return a; }
        bool ui = typeof(Graphic).IsAssignableFrom(ft) || typeof(Selectable).IsAssignableFrom(ft) || ft == typeof(ScrollRect) || ft == typeof(RectTransform) || typeof(TMPro.TMP_Text).IsAssignableFrom(ft);
        var go = Obj(name, parent, ui: ui);
        if (name.StartsWith("fx")) FxShape(go);
        if (ft == typeof(GameObject)) return go;
        if (typeof(Transform).IsAssignableFrom(ft)) return go.transform;
        var type = ft == typeof(Renderer) ? typeof(MeshRenderer) : ft == typeof(Graphic) ? typeof(Image) : ft == typeof(Collider) ? typeof(BoxCollider) : ft;
        var comp = go.AddComponent(type);
        if (comp is ScrollRect sr)
        {
            sr.viewport = (RectTransform)Obj("Viewport", go.transform).transform;
            sr.content = (RectTransform)Obj("Content", sr.viewport).transform;
        }
        if (type.Assembly == game) { if (inAsset) Fill(comp, true); else toFill.Add(comp); }
        return comp;
    }

    /// <summary>Fills the scene's components; a field of a game-script type points at that scene object.</summary>
    static void FillScene()
    {
        while (toFill.Count > 0 || deferred.Count > 0)
        {
            var batch = toFill.ToList();
            toFill.Clear();
            foreach (var c in batch) Fill(c, false);
            var refs = deferred.ToList();
            deferred.Clear();
            foreach (var (c, f) in refs)
            {
                if (f.GetValue(c) is Object o && o != null) continue;
                // Effects are prefabs of their own; any other field points at the scene object of its type.
                if (f.Name.StartsWith("fx"))
                {
                    var go = Obj(f.Name);
                    FxShape(go);
                    var comp = go.AddComponent(f.FieldType);
                    Fill(comp, true);
                    f.SetValue(c, Engine.MakePrefab(comp));
                    continue;
                }
                var found = Engine.FindAll(f.FieldType, true).FirstOrDefault(x => x != c);
                f.SetValue(c, found != null ? found : Placeholder(f.FieldType, f.Name, c.transform, false));
            }
        }
    }

    /// <summary>Effects are read as a renderer, a particle system and a first child holding a text.</summary>
    static void FxShape(GameObject go)
    {
        go.AddComponent<MeshRenderer>();
        go.AddComponent<ParticleSystem>();
        var text = Obj("Text", go.transform, ui: true);
        text.AddComponent<Text>();
        text.AddComponent<ParticleSystem>();
    }

    static SplineComputer Spline(GameObject go, params Vector3[] points)
    {
        var sc = go.AddComponent<SplineComputer>();
        sc.SetPoints(points.Select(p => new SplinePoint(p)).ToArray());
        return sc;
    }
}
