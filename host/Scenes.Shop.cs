// Scene "Main": the list screens' node prefabs, the new skin screen's buttons, the wheel's rewards and the settings list.
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void ShopData(UI ui)
    {
        // One node prefab a list screen; its images and texts are blank placeholders under the node.
        ui.skin.nodePrefab = Asset(Add<UISkinButton>(Obj("SkinButton", ui: true))).gameObject;
        ui.road.nodePrefab = Asset(Add<UIRoadButton>(Obj("RoadButton", ui: true))).gameObject;
        ui.tail.nodePrefab = Asset(Add<UITailButton>(Obj("TailButton", ui: true))).gameObject;

        // The new skin screen (NEW_SHOP cohort): a button a skin of SkinManager's list, the hidden ones as the daily row.
        var skins = Engine.FindAll(typeof(SkinManager), true).Cast<SkinManager>().FirstOrDefault()?.skinList ?? new SkinInfo[0];
        var content = ui.skinNew.content = Obj("content", ui.skinNew.transform);
        var buttons = skins.Select(s => Add<UISkinNewButton>(Obj("Skin" + s.skinNumber, content.transform), b => b.info = s)).ToList();
        ui.skinNew.dailyBtns = buttons.Where(b => b.info.isHiddenSkin).ToList();
        ui.skinNew.skinBtns = buttons.Where(b => !b.info.isHiddenSkin).ToList();

        // The daily hidden skin popup: a slot a day, its icon in a child "Image" and its day label, at the paths the popup uses.
        var daily = ui.dailyHiddenSkinPopup;
        daily.skin = Enumerable.Range(1, 6).Select(d => Path(daily.transform, $"Box/ImageSkin{d}/Image").AddComponent<Image>().transform.parent.gameObject.AddComponent<Image>()).ToArray();
        daily.day = Enumerable.Range(1, 6).Select(d => Path(daily.transform, $"Box/ImageSkin{d}/Day{d}").AddComponent<Text>()).ToArray();

        // The wheel: six slots 60 degrees apart, each with its reward and its weight in the draw.
        var w = ui.wheelOfFortune;
        w.wheel = Obj("Wheel", w.transform);
        (RewardType type, int value, int rate)[] slots =
            { (RewardType.Coin, 10, 30), (RewardType.Coin, 20, 25), (RewardType.Heart, 1, 10), (RewardType.Coin, 50, 15), (RewardType.Coin, 30, 15), (RewardType.Heart, 2, 5) };
        w.rewardInfos = slots.Select((s, i) =>
        {
            var slot = Obj("Slot" + i, w.wheel.transform);
            slot.transform.localRotation = Quaternion.Euler(0, 0, 60 * i);
            return new RewardInfo { type = s.type, value = s.value, rate = s.rate, obj = slot };
        }).ToArray();

        // Settings: the settings icon first, then the items it unfolds (sound and vibration toggles).
        var r = ui.ready;
        r.btnSetting = Obj("btnSetting", r.transform).AddComponent<Button>();
        r.sound = Obj("ToggleSound", r.transform).AddComponent<Toggle>();
        r.vibrate = Obj("ToggleVibrate", r.transform).AddComponent<Toggle>();
        r.settingAndroid = new[] { r.btnSetting.gameObject, r.sound.gameObject, r.vibrate.gameObject };
    }
}
