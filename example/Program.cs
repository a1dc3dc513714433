// The host's part, played with the stand-ins of stubs/: loads the plug-in as the mod loader does,
// then plays a short session of the game and prints what the player would see.
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using ValheimGatherer;

// The game: its words, item prefabs with icons, the minimap, the camera and the local player.
Localization.instance = new Localization();
Localization.instance.AddWord("item_raspberries", "Raspberries");
Localization.instance.AddWord("piece_deposit_copper", "Copper Deposit");
Localization.instance.AddWord("piece_beehive", "Wild Beehive");
Localization.instance.AddWord("piece_vegvisir", "Vegvisir");
var objectDb = new GameObject("ObjectDB").AddComponent<ObjectDB>();
foreach (var itemName in new[] { "Raspberry", "CopperOre", "IronScrap", "QueenBee" })
{
    var item = new GameObject(itemName).AddComponent<ItemDrop>();
    item.m_itemData.m_shared.m_icons = new[] { new Sprite { name = itemName + " icon" } };
    objectDb.m_items.Add(item.gameObject);
}
objectDb.GetItemPrefab("Raspberry").GetComponent<ItemDrop>().m_itemData.m_shared.m_name = "$item_raspberries";
new GameObject("_GameMain").AddComponent<Minimap>();
new GameObject("GameCamera").AddComponent<GameCamera>();
var player = new GameObject("Player").AddComponent<Player>();
player.m_playerID = 1;
Player.m_localPlayer = player;

// The mod loader: the plug-in's config goes to BepInEx/config under the working folder.
var plugin = new GameObject("BepInEx_Manager").AddComponent<GathererPlugin>();

// A handful of nodes around the player, and a beehive that the player built.
GameObject Node(string name, float x, float z)
{
    var node = new GameObject(name);
    node.transform.position = new Vector3(x, 0f, z);
    node.AddComponent<Collider>();
    return node;
}
var bush = Node("Pickable_Raspberry", 3f, 4f).AddComponent<Pickable>();
bush.m_itemPrefab = objectDb.GetItemPrefab("Raspberry");
var copper = Node("rock4_copper", -6f, 2f).AddComponent<MineRock5>();
copper.m_name = "$piece_deposit_copper";
var mudpile = Node("mudpile", 8f, -5f).AddComponent<Destructible>();
Node("Beehive", -4f, -9f).AddComponent<Beehive>().m_name = "$piece_beehive";
var vegvisir = Node("Vegvisir", 40f, 0f).AddComponent<Vegvisir>();
vegvisir.m_name = "$piece_vegvisir";
var builtHive = Node("Beehive", 5f, 6f);
builtHive.AddComponent<Beehive>().m_name = "$piece_beehive";
builtHive.AddComponent<Piece>().m_creator = player.m_playerID;

// A short session: pick, hit, hover, some seconds of frames, then the map table and the menu.
void Frames(float seconds)
{
    for (float t = 0f; t < seconds; t += 0.1f) Host.Step();
}
Frames(1f);
bush.Interact(player, false, false);
var hit = new HitData { m_attacker = player };
copper.Damage(hit);
mudpile.Damage(hit);
player.m_hovering = vegvisir.gameObject;
Frames(5f);
new GameObject("MapTable").AddComponent<MapTable>().OnWrite(null, player, null);

Host.Press(GathererPlugin.ModConfig.ToggleUiKey.Value);
Host.Step();
Console.WriteLine("Menu:");
foreach (var control in Host.Drawn)
    Console.WriteLine($"  {control.Kind,-9} {control.Text} {control.Value}");
Host.Press(KeyCode.Escape);
Host.Step();
Console.WriteLine($"Menu open after Escape: {ValheimGatherer.UI.GathererInGameUI.IsMenuOpen}");

Console.WriteLine("Minimap pins:");
foreach (var pin in AccessTools.FieldRefAccess<Minimap, List<Minimap.PinData>>("m_pins")(Minimap.instance))
    Console.WriteLine($"  {pin.m_name} ({pin.m_type}, shown as {pin.m_iconElement?.sprite?.name}) at {pin.m_pos}, shared: {pin.m_save}");

UnityEngine.Object.Destroy(plugin.gameObject);
Console.WriteLine("Plug-in unloaded.");
