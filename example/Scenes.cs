/*
 * Builds in code the objects the game's two scenes hold, wires their references and gives the
 * example its helpers for driving them. Offline and Online both start with Common, which calls
 * Engine.Clear and adds the managers, the popup with its booster sliders and ice image, one sound
 * clip per SoundType and the TxtExp and VFX_Bomb pools. Run advances the engine in fixed 0.02 s
 * steps, and Get and Set reach instance fields of any access by reflection. Online sets only
 * joystick among the static fields, so hole, items and tile still hold the offline objects
 * afterwards.
 */
using System;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

// Plays Unity's part: builds in code what the game's scenes hold, with the values a scene would set.
public static class Scenes
{
    /// <summary>
    /// Items go on this layer, and each hole's layerItem mask is built from it as 1 &lt;&lt; 6 =
    /// 64.
    /// </summary>
    public const int ItemLayer = 6;
    public static FloatingJoystick joystick;
    public static HoleController hole;
    public static ItemController[] items;
    public static ItemGridController tile;

    public static void Run(float seconds)
    {
        // Steps = round(seconds / 0.02): Run(1) gives 50 steps and Run(4.5f) 225; Math.Round
        // rounds halves to even, so Run(0.01f) gives round(0.5) = 0 and runs nothing.
        for (var steps = (int)Math.Round(seconds / 0.02f); steps > 0; steps--) Engine.Step(0.02f);
    }

    public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);
    public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);
    /// <summary>
    /// Finds public and non-public instance fields of the runtime type, but not private fields
    /// declared in a base class; a name it can't find gives null, so Get and Set throw.
    /// </summary>
    static FieldInfo Field(object target, string field) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    // What both scenes hold.
    static void Common()
    {
        Engine.Clear();
        Add<GameData>("GameData");
        var popup = Add<PopupGameplay>("PopupGameplay");
        Add<MainCanvas>("MainCanvas").popupGameplay = popup;
        foreach (var name in new[] { "UpSize", "Indicator", "Magnet", "Freeze" })
        {
            // Four sliders in the order UpSize, Indicator, Magnet, Freeze, each hidden until
            // something shows it.
            popup.ListProgressBooster.Add(Add<Slider>("Booster" + name));
            popup.ListProgressBooster.Last().gameObject.SetActive(false);
        }
        popup.listImgIce.Add(Add<Image>("Ice"));
        Add<GameController>("GameController");
        Add<CameraController>("CameraController");
        var sound = Add<SoundManager>("SoundManager");
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        // One clip per SoundType, named after it and in enum order, so clips[(int)type] picks the
        // matching clip.
        sound.clips = Enum.GetNames<SoundType>().Select(name => new AudioClip { name = name }).ToArray();
        Add<VibrationManager>("VibrationManager");
        var pooling = Add<ObjectPoolingManager>("ObjectPoolingManager");
        var txtExp = new GameObject("TxtExp", true);
        txtExp.AddComponent<TxtBonusExp>();
        // TxtExp becomes pool 0 and VFX_Bomb pool 1; the example reads the pools by these indices.
        pooling.listPooling.Add(new PoolingObject { key = "TxtExp", prefab = txtExp });
        pooling.listPooling.Add(new PoolingObject { key = "VFX_Bomb", prefab = new GameObject("VFX_Bomb", true) });
        joystick = Add<FloatingJoystick>("FloatingJoystick");
    }

    public static HoleController Offline()
    {
        Common();
        hole = Add<HoleController>("Hole");
        hole.gameObject.AddComponent<Rigidbody>();
        hole.m_scale = GameData.Instance.cSVHoleDatas[0].Scale;
        Get<Slider>(hole, "sliderLevel").maxValue = GameData.Instance.cSVHoleDatas[0].ExpToUpSize;
        Set(hole, "layerItem", (LayerMask)(1 << ItemLayer));
        GameController.Instance.holeController = hole;
        // Food, Coin, Event, Bomb and AddTime at x = 3i - 6, that is -6, -3, 0, 3 and 6, all at z
        // 10.
        items = new[] { "", "Coin", "Event", "Bomb", "AddTime" }.Select((type, i) => Item(type, new Vector3(3 * i - 6, 0, 10))).ToArray();
        tile = Add<ItemGridController>("Tile");
        tile.Init(new Vector3(4, 1, 4), new Vector3(0, 90, 0));
        return hole;
    }

    public static ItemController Item(string type, Vector3 position, bool rigidbody = true)
    {
        var item = Add<ItemController>(type == "" ? "Food" : type);
        item.gameObject.layer = ItemLayer;
        item.gameObject.AddComponent<Collider>();
        if (rigidbody) item.gameObject.AddComponent<Rigidbody>();
        item.transform.position = position;
        item.type = type;
        item.m_coinBonus = 5;
        item.Init(Vector3.one, 10, Vector3.zero);
        return item;
    }

    // What the missing eating trigger would do for an item that falls into the hole.
    public static void Eat(ItemController item)
    {
        hole.m_currentExp += item.m_expBonus;
        hole.ClaimExp();
        item.ClaimAndDestroy();
    }

    public static CustomNetworkMn Online()
    {
        Common();
        Add<UIRender>("UIRender");
        var player = new GameObject("Player", true);
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<HoleControllerOn>().m_scale = GameData.Instance.cSVHoleDatas[0].Scale;
        Set(player.GetComponent<HoleControllerOn>(), "layerItem", (LayerMask)(1 << ItemLayer));
        var item = new GameObject("Item", true) { layer = ItemLayer };
        item.AddComponent<ItemController>();
        item.AddComponent<NetworkIdentity>();
        item.AddComponent<Collider>();
        item.AddComponent<Rigidbody>();
        var manager = Add<CustomNetworkMn>("NetworkManager");
        manager.playerPrefab = player;
        manager.itemPrefab = item;
        for (var i = 0; i < 3; i++)
        {
            // Three points at x -5, 0 and 5, z 8.
            manager.posList.Add(new GameObject("Pos" + i).transform);
            manager.posList[i].position = new Vector3(5 * i - 5, 0, 8);
        }
        return manager;
    }
}
