/*
 * Plays each job of the plug-in end to end. A World is loaded, settings are changed through
 * GathererConfig, and game events are replayed: picking, mining, hovering, map-table use, key
 * presses and GUI clicks. The tests then check the resulting minimap pins, player messages, cursor
 * state and drawn controls. Work done per frame only shows after Host.Step or world.Frames, so
 * such assertions always follow a step. Each World is disposed by a using declaration at the end
 * of its test.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using ValheimGatherer.Configuration;
using ValheimGatherer.Core;
using ValheimGatherer.UI;
using Xunit;

namespace ValheimGatherer.Tests;

/// <summary>One test for each job of the plug-in, played as the host plays it.</summary>
public class JobTests
{
    /// <summary>
    /// An empty prefix, patched onto Pickable.Interact under another Harmony id. It lets the test
    /// tell the plug-in's own patches apart from someone else's after unload.
    /// </summary>
    private static void OtherPrefix() { }

    [Fact]
    public void Load_binds_the_settings_and_patches_and_unload_removes_only_its_patches()
    {
        using var world = new World();
        var interact = AccessTools.Method(typeof(Pickable), "Interact");
        var other = new Harmony("test.other");
        other.Patch(interact, prefix: new HarmonyMethod(typeof(JobTests), nameof(OtherPrefix)));
        var console = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(console);
        // Console.Out is restored in finally, so a throwing Load cannot leave later output going
        // into this StringWriter.
        try { world.Load(); } finally { Console.SetOut(stdout); }

        Assert.Contains("Gatherer v1.3.2 loaded successfully.", console.ToString());
        var file = File.ReadAllText(world.ConfigFile);
        Assert.Contains("[0 - General]", file);
        Assert.Contains("[11 - Resource Visibility]", file);
        Assert.NotNull(world.Plugin.gameObject.GetComponent<ProximityScanner>());
        Assert.NotNull(world.Plugin.gameObject.GetComponent<GathererInGameUI>());
        Assert.Contains(GathererPlugin.PluginGUID, Harmony.GetPatchInfo(interact).Owners);

        // The chained assignment turns on both the berry category and the raspberry item; later
        // tests reuse the idiom.
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;
        world.Bush().Interact(world.Player, false, false);
        // One step lets the per-frame icon pass replace the new pin's sprite with the raspberry
        // item sprite.
        Host.Step();
        var icon = world.Pins[0].m_iconElement;
        Assert.Equal("Raspberry", icon.sprite.name);

        // Destroying the plug-in's object must remove only its own patches, leaving test.other's.
        // It must also give the pin back its pin-type sprite, Icon3.
        UnityEngine.Object.Destroy(world.Plugin.gameObject);
        Assert.Equal(new[] { "test.other" }, Harmony.GetPatchInfo(interact).Owners);
        Assert.Equal("Icon3", icon.sprite.name);
        // Removes the foreign patch so it does not stay on Pickable.Interact for other tests.
        other.UnpatchAll("test.other");
    }

    [Fact]
    public void Picking_an_enabled_bush_pins_it_for_the_local_player_only()
    {
        using var world = new World().Load();
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;

        var stranger = world.Add("Stranger").AddComponent<Player>();
        // A pick by a Player other than world.Player adds no pin at all.
        world.Bush().Interact(stranger, false, false);
        Assert.Empty(world.Pins);

        world.Bush(3f, 4f).Interact(world.Player, false, false);
        var pin = Assert.Single(world.Pins);
        Assert.Equal("Raspberries", pin.m_name);
        Assert.Equal(Minimap.PinType.Icon3, pin.m_type);
        // Bush(x, z) stands on the ground plane, and the pin keeps that exact position, here (3,
        // 0, 4).
        Assert.Equal(new Vector3(3f, 0f, 4f), pin.m_pos);
        Assert.True(pin.m_save);
        Assert.Equal(7, pin.m_ownerID);
        Assert.Equal("[Gatherer] Marked Raspberries", world.Player.m_messages.Last());
    }

    [Fact]
    public void Hitting_ore_rocks_pins_them_with_the_ore_icon_and_merge_radius()
    {
        using var world = new World().Load();
        world.Config.TrackOresAndVeins.Value = world.Config.MarkCopper.Value = true;
        // The ore icon setting is Portal, and the assertion below expects those pins as Icon4.
        world.Config.OrePinIcon.Value = PinIconType.Portal;
        var hit = new HitData { m_attacker = world.Player };

        // Nodes stand at x = 0, 15 and 30. The one at 15 is within the ore merge radius of the pin
        // at 0 and adds none. The one at 30 is 30 from the only existing pin, so it is pinned. The
        // menu test labels that radius 20m.
        world.Node("rock4_copper").AddComponent<MineRock5>().Damage(hit);
        world.Node("MineRock_Copper", 15f).AddComponent<MineRock>().Damage(hit);
        world.Node("MineRock_Copper", 30f).AddComponent<MineRock>().Damage(hit);

        Assert.Equal(new[] { 0f, 30f }, world.Pins.Select(p => p.m_pos.x));
        // Hits on MineRock5 and MineRock must both give the clean name Copper and the Portal
        // mapping.
        Assert.All(world.Pins, p => Assert.Equal(("Copper", Minimap.PinType.Icon4), (p.m_name, p.m_type)));
    }

    [Fact]
    public void Hitting_a_muddy_scrap_pile_pins_it()
    {
        using var world = new World().Load();
        world.Config.TrackOresAndVeins.Value = world.Config.MarkIronMudpile.Value = true;

        // A Destructible hit is a third path to a pin, besides the two rock types.
        world.Node("mudpile").AddComponent<Destructible>().Damage(new HitData { m_attacker = world.Player });

        Assert.Equal("Muddy Scrap Pile", Assert.Single(world.Pins).m_name);
    }

    [Fact]
    public void Hovering_pins_only_in_the_hover_modes()
    {
        using var world = new World().Load();
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;
        world.Config.Mode.Value = DiscoveryMode.InteractOnly;
        // The hovered bush stands at 50, farther than the radar test shows the radar reaching. So
        // only hovering could pin it.
        world.Player.m_hovering = world.Bush(50f).gameObject;

        world.Frames(1f);
        Assert.Empty(world.Pins);

        world.Config.Mode.Value = DiscoveryMode.InteractAndHover;
        world.Frames(1f);
        Assert.Equal("Raspberries", Assert.Single(world.Pins).m_name);
    }

    [Fact]
    public void The_radar_pins_nodes_within_its_radius_once_each_and_only_in_its_modes()
    {
        using var world = new World().Load();
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;
        world.Config.Mode.Value = DiscoveryMode.InteractOnly;
        // The bush at 12 is inside the default radar radius and the one at -20 is outside. Seven
        // seconds of frames in mode All must still give that bush exactly one pin.
        world.Bush(12f);
        world.Bush(-20f);

        world.Frames(4f);
        Assert.Empty(world.Pins);

        world.Config.Mode.Value = DiscoveryMode.All;
        world.Frames(7f);
        Assert.Equal(12f, Assert.Single(world.Pins).m_pos.x);
    }

    [Fact]
    public void Names_filters_and_built_pieces_decide_what_is_pinned_and_how_it_is_named()
    {
        using var world = new World().Load();
        var config = world.Config;
        config.TrackOresAndVeins.Value = config.MarkCopper.Value = config.MarkIronMudpile.Value = true;
        // With clean names off, the rock keeps its full localized name, and the prefix is put in
        // front.
        config.CleanPinNames.Value = false;
        config.PinNamePrefix.Value = "[G] ";
        // DragonEgg fits no definition, but the include filter pins it under its name without
        // "(Clone)". Mudpile is excluded even though its item toggle is on.
        config.CustomIncludeFilter.Value = "DragonEgg";
        config.CustomExcludeFilter.Value = "mudpile";
        var rock = world.Add("rock4_copper(Clone)");
        rock.AddComponent<MineRock5>().m_name = "$piece_deposit_copper";
        var built = world.Add("rock4_copper", 100f);
        // A Piece with a creator counts as built by a player, so this copper rock is skipped.
        built.AddComponent<Piece>().m_creator = 7;

        Assert.True(GathererManager.Instance.TryProcessGameObject(rock));
        Assert.True(GathererManager.Instance.TryProcessGameObject(world.Add("DragonEgg(Clone)", 200f)));
        Assert.False(GathererManager.Instance.TryProcessGameObject(world.Add("mudpile", 300f)));
        Assert.False(GathererManager.Instance.TryProcessGameObject(built));

        Assert.Equal(new[] { "[G] Copper Deposit", "[G] DragonEgg" }, world.Pins.Select(p => p.m_name));
    }

    [Fact]
    public void A_second_find_of_the_same_resource_within_its_merge_radius_is_merged()
    {
        using var world = new World().Load();
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;
        world.Config.PinNamePrefix.Value = "[G] ";

        world.Bush().Interact(world.Player, false, false);
        var above = world.Bush(6f, 8f);
        // Raising this bush to y = 500 shows that height is ignored. Its x/z distance from the
        // first pin is sqrt(36 + 64) = 10, and it is merged.
        above.transform.position = new Vector3(6f, 500f, 8f);
        above.Interact(world.Player, false, false);
        // (6, 9) lies sqrt(36 + 81) ≈ 10.8 from the first pin and gets its own pin. So the berry
        // merge radius must be at least 10 and below about 10.8.
        world.Bush(6f, 9f).Interact(world.Player, false, false);

        Assert.Equal(new[] { 0f, 9f }, world.Pins.Select(p => p.m_pos.z));
    }

    [Fact]
    public void Only_pins_marked_while_sharing_is_on_go_through_the_map_table()
    {
        using var world = new World().Load();
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;
        world.Bush().Interact(world.Player, false, false);
        // This second bush is marked while sharing is off, so it must not travel through the
        // table.
        world.Config.ShareOnCartographyTable.Value = false;
        world.Bush(50f).Interact(world.Player, false, false);
        world.Config.ShareOnCartographyTable.Value = true;
        var table = world.Add("MapTable").AddComponent<MapTable>();

        table.OnWrite(null, world.Player, null);
        Assert.Equal("[Gatherer] Map discoveries and resource pins recorded to Cartography Table!", world.Player.m_messages.Last());
        UnityEngine.Object.Destroy(Minimap.instance.gameObject);
        // The replacement Minimap starts without these pins. So after the read, the single pin at
        // x = 0 must have come through the table, and the bush at 50 must not.
        world.Add("Other map").AddComponent<Minimap>();
        // After a read with the last argument false, the last message is still the recorded one.
        // Only the read with true posts the synchronized message.
        table.OnRead(null, world.Player, null, false);
        Assert.Equal("[Gatherer] Map discoveries and resource pins recorded to Cartography Table!", world.Player.m_messages.Last());
        table.OnRead(null, world.Player, null, true);

        Assert.Equal(0f, Assert.Single(world.Pins).m_pos.x);
        Assert.Equal("[Gatherer] Synchronized map discoveries and resource pins from Cartography Table!", world.Player.m_messages.Last());
    }

    [Fact]
    public void The_menu_opens_with_its_key_frees_the_cursor_blocks_input_and_closes()
    {
        using var world = new World().Load();
        var controller = world.Add("Controller").AddComponent<PlayerController>();
        Host.Step();
        // After one step with the menu closed, the cursor is locked and hidden as in normal play.
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));

        Host.Press(KeyCode.F8);
        Host.Step();
        Host.Step();
        Assert.Equal("Gatherer - Resource Tracking Menu", Host.Drawn[0].Text);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        // While the menu is open, Player and PlayerController refuse input. The camera's private
        // UpdateMouseCapture, called through reflection, must not lock the cursor again.
        Assert.False(world.Player.TakeInput());
        Assert.False(controller.TakeInput(true));
        AccessTools.Method(typeof(GameCamera), "UpdateMouseCapture").Invoke(world.Camera, null);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));

        Host.Press(KeyCode.Escape);
        Host.Step();
        // Escape closes the menu: the next pass draws nothing, and input and the cursor lock come
        // back.
        Assert.Empty(Host.Drawn);
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Assert.True(world.Player.TakeInput());
        Assert.True(controller.TakeInput(true));

        Host.Press(KeyCode.F8);
        Host.Step();
        // The close button is the other way out; IsMenuOpen is false after the next step.
        Host.Click("Close (Esc)");
        Host.Step();
        Assert.False(GathererInGameUI.IsMenuOpen);
    }

    [Fact]
    public void The_menu_tabs_change_the_settings_they_show()
    {
        using var world = new World().Load();
        var config = world.Config;
        Host.Press(KeyCode.F8);
        Host.Step();
        // Host.Click sets input that the addressed control takes on the next pass. So every click
        // needs a step before its effect can be asserted.
        void Click(string target, object input = null)
        {
            Host.Click(target, input);
            Host.Step();
        }

        // A category button turns on the category and all its items. An item toggle such as
        // Thistle turns on its item and its category, but no sibling such as Dandelion.
        Click("Berries");
        Assert.True(config.TrackBerries.Value && config.MarkRaspberry.Value && config.MarkLingonberry.Value);
        Click("Thistle");
        Assert.True(config.TrackHerbsAndPlants.Value && config.MarkThistle.Value && !config.MarkDandelion.Value);
        Click("Select All");
        Assert.True(config.TrackBeehives.Value && config.MarkAncientRoot.Value && config.MarkTimberwoodCone.Value);
        Click("Deselect All");
        Assert.False(config.TrackBerries.Value || config.MarkThistle.Value);
        // The category is clicked twice, then the Wild Beehives item is clicked. Whatever the
        // second click left, the item toggle must end with both category and item on.
        Click("Special POIs & Beehives");
        Assert.True(config.TrackBeehives.Value && config.MarkBeehive.Value);
        Click("Special POIs & Beehives");
        Click("Wild Beehives");
        Assert.True(config.TrackBeehives.Value && config.MarkBeehive.Value);

        Click("General & Pin Settings");
        Click("Interact & Hover");
        Click("Pin Label Prefix", "[G] ");
        // Controls are found by their drawn text, so a slider is addressed by a label that shows
        // its current value: 20m before it is set to 35.
        Click("Ore Deposit Radius: 20m", 35f);
        Click("Clean Pin Names (e.g. 'Copper' instead of 'Copper deposit')");
        Assert.Equal((DiscoveryMode.InteractAndHover, "[G] ", 35f, false),
            (config.Mode.Value, config.PinNamePrefix.Value, config.OreMergeRadius.Value, config.CleanPinNames.Value));

        Click("Custom Filters & Radar");
        Click("15 meters", 30f);
        // The exclude filter is given as "Copper; Tin" and must then report "tin" as excluded,
        // ignoring case.
        Click("Custom Exclude Filter (Blacklist)", "Copper; Tin");
        Click("Custom Include Filter (Whitelist / Modded items)", "DragonEgg");
        Assert.Equal(30f, config.ProximityRadius.Value);
        Assert.True(config.IsCustomExcluded("tin") && config.IsCustomIncluded("DragonEgg"));

        Click("Map Icons & Visibility");
        Click("Use item icons");
        // Hide All followed by the Raspberries toggle leaves Raspberry as the only visible entry.
        // Show All then makes every entry visible.
        Click("Hide All");
        Click("Raspberries");
        Assert.False(config.UseResourceIcons.Value);
        Assert.Equal(new[] { "Raspberry" }, config.ResourceVisibility.Where(v => v.Value.Value).Select(v => v.Key));
        Click("Show All");
        Assert.All(config.ResourceVisibility.Values, v => Assert.True(v.Value));
    }

    [Fact]
    public void Recognised_pins_get_their_item_icon_or_are_hidden_until_the_next_update_undoes_it()
    {
        using var world = new World().Load();
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;
        world.Bush().Interact(world.Player, false, false);
        // A pin named in German is added straight to the map, as a hand-made pin would be. While
        // the language is not German it is not recognised and keeps Icon3.
        Minimap.instance.AddPin(new Vector3(50f, 0f, 0f), Minimap.PinType.Icon3, "Himbeeren", true, false, 0, Splatform.PlatformUserID.None);
        Host.Step();
        var (raspberries, german) = (world.Pins[0], world.Pins[1]);
        Assert.Equal(("Raspberry", "Icon3"), (raspberries.m_iconElement.sprite.name, german.m_iconElement.sprite.name));

        world.Config.UseResourceIcons.Value = false;
        // With item icons off and Raspberry hidden, the next step restores the sprite. It also
        // deactivates both the pin's UI element and its name object.
        world.Config.ResourceVisibility["Raspberry"].Value = false;
        Host.Step();
        Assert.Equal("Icon3", raspberries.m_iconElement.sprite.name);
        Assert.False(raspberries.m_uiElement.gameObject.activeSelf || raspberries.m_NamePinData.PinNameGameObject.activeSelf);

        world.Config.UseResourceIcons.Value = true;
        world.Config.ResourceVisibility["Raspberry"].Value = true;
        // Once the language is German and the word Himbeeren is known for item_raspberries, the
        // hand-made German pin is recognised as well.
        Localization.instance.SetupLanguage("German");
        Localization.instance.AddWord("item_raspberries", "Himbeeren");
        Host.Step();
        Assert.True(raspberries.m_uiElement.gameObject.activeSelf && raspberries.m_NamePinData.PinNameGameObject.activeSelf);
        Assert.Equal(("Raspberry", "Raspberry"), (raspberries.m_iconElement.sprite.name, german.m_iconElement.sprite.name));

        // Destroying the minimap must put the pin-type sprite back on every recognised pin.
        UnityEngine.Object.Destroy(Minimap.instance.gameObject);
        Assert.Equal("Icon3", raspberries.m_iconElement.sprite.name);
    }

    [Fact]
    public void Edited_settings_are_read_at_load_and_filters_follow_a_reload_or_a_change_at_once()
    {
        using var world = new World();
        // A hand-written file sets only some entries in some sections. Load must take these values
        // over the defaults and keep HerbMergeRadius = 2.5 when it writes the file.
        File.WriteAllText(world.ConfigFile, "[3 - Categories]\nTrackBerries = true\n[5 - Specific Resources - Berries]\nRaspberry = true\n" +
            "[1 - Pin Settings]\nHerbMergeRadius = 2.5\nDefaultPinIcon = Portal\n");
        world.Load();
        var config = world.Config;
        Assert.Equal((true, true, 2.5f, PinIconType.Portal),
            (config.TrackBerries.Value, config.MarkRaspberry.Value, config.HerbMergeRadius.Value, config.DefaultPinIcon.Value));
        Assert.Contains("HerbMergeRadius = 2.5", File.ReadAllText(world.ConfigFile));

        // An exclude entry edited in the file is seen after Config.Reload. An include value set in
        // code refreshes its parsed set and is written to the file at once.
        File.WriteAllText(world.ConfigFile, File.ReadAllText(world.ConfigFile).Replace("CustomExcludeFilter = ", "CustomExcludeFilter = Raspberries"));
        world.Plugin.Config.Reload();
        Assert.True(config.IsCustomExcluded("raspberries"));
        config.CustomIncludeFilter.Value = "DragonEgg";
        Assert.True(config.IsCustomIncluded("dragonegg"));
        Assert.Contains("CustomIncludeFilter = DragonEgg", File.ReadAllText(world.ConfigFile));
    }

    [Fact]
    public void Lingonberries_and_timberwood_cones_follow_their_category_and_item_settings()
    {
        using var world = new World();
        // The file enables only the berry category with Lingonberry, and the farming-crops
        // category with TimberwoodCone from the herbs section.
        File.WriteAllText(world.ConfigFile, "[3 - Categories]\nTrackBerries = true\nTrackFarmingCrops = true\n" +
            "[5 - Specific Resources - Berries]\nLingonberry = true\n[6 - Specific Resources - Herbs and Plants]\nTimberwoodCone = true\n");
        world.Load();
        world.Node("Pickable_Lingonberry").AddComponent<Pickable>().Interact(world.Player, false, false);
        world.Node("FirConeFrost", 100f).AddComponent<Pickable>().Interact(world.Player, false, false);
        Assert.Equal(new[] { "Lingonberries", "Timberwood Cone" }, world.Pins.Select(p => p.m_name));

        // One resource loses its category switch and the other its item switch. Neither new node
        // is pinned, so the count stays at 2.
        world.Config.TrackBerries.Value = false;
        world.Config.MarkTimberwoodCone.Value = false;
        world.Node("Pickable_Lingonberry", 200f).AddComponent<Pickable>().Interact(world.Player, false, false);
        world.Node("FirConeFrost", 300f).AddComponent<Pickable>().Interact(world.Player, false, false);
        Assert.Equal(2, world.Pins.Count);
    }

    [Fact]
    public void Other_plugins_can_register_a_resource_that_is_then_matched_enabled_and_pinned()
    {
        using var world = new World().Load();
        // The new egg is enabled by the Special category switch. Its prefab plus "_2" matches by
        // the prefix rule. Its CleanShortName behind the "[G] " prefix matches in the pin matcher.
        var egg = new ResourceDefinition("TestDragonEgg", "Test Dragon Egg", "Test Egg", ResourceCategory.Special, PinIconType.Dot,
            new[] { "TestDragonEggNest" }, new[] { "$item_testdragonegg" }, 15f, cfg => cfg.TrackSpecial.Value);
        ResourceRegistry.Register(egg);
        world.Config.TrackSpecial.Value = true;

        Assert.Contains(egg, ResourceRegistry.AllDefinitions);
        Assert.Same(egg, ResourceRegistry.Match("TestDragonEggNest_2", "", ""));
        Assert.True(ResourceRegistry.IsEnabled(egg, world.Config));
        Assert.Same(egg, ResourcePinMatcher.Match("[G] Test Egg", prefix: "[G] "));
        Assert.True(GathererManager.Instance.TryProcessGameObject(world.Add("TestDragonEggNest")));
        // The egg's default icon Dot must come out as pin type Icon0.
        Assert.Equal(Minimap.PinType.Icon0, Assert.Single(world.Pins).m_type);

        Host.Press(KeyCode.F8);
        Host.Step();
        Host.Click("Map Icons & Visibility");
        Host.Step();
        Assert.Contains(Host.Drawn, control => control.Text == " Ancient Root");
    }
}
