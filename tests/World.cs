/*
 * Builds a test game session: the constructor sets shared statics (config path, localization,
 * local player) and the game objects, and Load attaches the plug-in afterwards. Tests then place
 * nodes or bushes and advance time with Frames. Every object goes through Add so that Dispose can
 * destroy it. Because this state is static, tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using ValheimGatherer;
using ValheimGatherer.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValheimGatherer.Tests;

/// <summary>
/// One game session made of the stand-ins, as the host makes it: words, item prefabs, a minimap, a
/// camera and the local player at the origin, with its own config folder. Load adds the plug-in as
/// the mod loader does; Dispose destroys all of it.
/// </summary>
public sealed class World : IDisposable
{
    private readonly List<GameObject> _objects = new List<GameObject>();
    /// <summary>
    /// Each World gets its own new temp folder, so config files never carry over between tests.
    /// </summary>
    public readonly string ConfigFolder = Directory.CreateTempSubdirectory("gatherer").FullName;
    public readonly GameCamera Camera;
    public readonly Player Player;
    public GathererPlugin Plugin;

    public World()
    {
        // This is set before Load, so the plug-in's config file is written here, at the path
        // ConfigFile gives.
        Paths.ConfigPath = ConfigFolder;
        Localization.instance = new Localization();
        Localization.instance.AddWord("item_raspberries", "Raspberries");
        Localization.instance.AddWord("piece_deposit_copper", "Copper Deposit");
        var objectDb = Add("ObjectDB").AddComponent<ObjectDB>();
        foreach (var itemName in new[] { "Raspberry", "CopperOre" })
        {
            var item = Add(itemName).AddComponent<ItemDrop>();
            item.m_itemData.m_shared.m_icons = new[] { new Sprite { name = itemName } };
            objectDb.m_items.Add(item.gameObject);
        }
        // Only Raspberry gets a localized name; CopperOre keeps its default name.
        objectDb.m_items[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_name = "$item_raspberries";
        Add("Minimap").AddComponent<Minimap>();
        Camera = Add("GameCamera").AddComponent<GameCamera>();
        Player = Add("Player").AddComponent<Player>();
        Player.m_playerID = 7;
        Player.m_localPlayer = Player;
    }

    public string ConfigFile => Path.Combine(ConfigFolder, GathererPlugin.PluginGUID + ".cfg");
    public GathererConfig Config => GathererPlugin.ModConfig;
    /// <summary>
    /// m_pins is private, so it is read through a Harmony field accessor on Minimap.instance.
    /// </summary>
    public List<Minimap.PinData> Pins => AccessTools.FieldRefAccess<Minimap, List<Minimap.PinData>>("m_pins")(Minimap.instance);

    public World Load()
    {
        Plugin = Add("BepInEx_Manager").AddComponent<GathererPlugin>();
        return this;
    }

    public GameObject Add(string name, float x = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0f, z);
        _objects.Add(go);
        return go;
    }

    /// <summary>A resource node that the radar and the hover can find.</summary>
    public GameObject Node(string name, float x = 0f, float z = 0f)
    {
        var go = Add(name, x, z);
        go.AddComponent<Collider>();
        return go;
    }

    public Pickable Bush(float x = 0f, float z = 0f)
    {
        var bush = Node("Pickable_Raspberry", x, z).AddComponent<Pickable>();
        // This finds a prefab only because the constructor registered "Raspberry" in m_items.
        bush.m_itemPrefab = ObjectDB.instance.GetItemPrefab("Raspberry");
        return bush;
    }

    public void Frames(float seconds)
    {
        // One Host.Step per 0.1 s; the 0.05 margin absorbs float drift, so Frames(1) gives exactly
        // 10 steps and Frames(0) gives none.
        for (float t = 0f; t < seconds - 0.05f; t += 0.1f) Host.Step();
    }

    public void Dispose()
    {
        foreach (var go in _objects) UnityEngine.Object.Destroy(go);
        Localization.instance = null;
        Directory.Delete(ConfigFolder, true);
    }
}
