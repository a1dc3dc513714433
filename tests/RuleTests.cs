/*
 * Checks one rule at a time: definition matching, first-match order in the registry, pin-name
 * matching, the order of switches and filters, filter parsing, duplicate detection, and scan
 * timing. The first rules run on the built-in definitions in ResourceRegistry. The later ones load
 * a World, and the two timing tests advance its frames.
 */
using System.Linq;
using UnityEngine;
using ValheimGatherer.Configuration;
using ValheimGatherer.Core;
using Xunit;

namespace ValheimGatherer.Tests;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// First throws if no built-in definition has the id, so a renamed definition fails the test at
    /// once.
    /// </summary>
    private static ResourceDefinition Definition(string id) => ResourceRegistry.AllDefinitions.First(d => d.Id == id);

    [Fact]
    public void A_definition_matches_by_key_exact_prefab_localized_name_or_prefab_followed_by_underscore_or_parenthesis()
    {
        var raspberry = Definition("Raspberry");

        Assert.True(raspberry.Matches("", "$ITEM_RASPBERRIES", ""));
        Assert.True(raspberry.Matches("pickable_raspberry", "", ""));
        Assert.True(raspberry.Matches("", "", "raspberries"));
        Assert.True(raspberry.Matches("Pickable_Raspberry_2", "", ""));
        Assert.True(raspberry.Matches("Pickable_Raspberry(1)", "", ""));
        // Each input fails a different test. There is no "_" or "(" after the prefab name. A key
        // with an extra suffix is not an exact key. "Raspberry jam" is neither DisplayName nor
        // CleanShortName.
        Assert.False(raspberry.Matches("Pickable_RaspberryBush", "$item_raspberries_old", "Raspberry jam"));
    }

    [Fact]
    public void The_registry_returns_the_first_match_so_coloured_mushrooms_win_over_mushroom()
    {
        // "Pickable_Mushroom_yellow" would also match the plain mushroom by prefab plus "_", as
        // "Pickable_Mushroom_2" shows. Only an earlier place in the registry lets MushroomYellow
        // win.
        Assert.Equal("MushroomYellow", ResourceRegistry.Match("Pickable_Mushroom_yellow", "", "").Id);
        Assert.Equal("Mushroom", ResourceRegistry.Match("Pickable_Mushroom_2", "", "").Id);
        Assert.Null(ResourceRegistry.Match("Stone", "$item_stone", "Stone"));
    }

    [Fact]
    public void The_pin_matcher_takes_the_longest_suffix_at_a_word_boundary_after_removing_the_prefix_once()
    {
        Assert.Equal("MushroomYellow", ResourcePinMatcher.Match("[G] Yellow Mushroom").Id);
        // In "My Tin Deposit", Tin follows a space and is accepted. In "Bulletin" it follows a
        // letter and is not.
        Assert.Equal("Tin", ResourcePinMatcher.Match("My Tin Deposit").Id);
        Assert.Null(ResourcePinMatcher.Match("Bulletin"));
        Assert.Null(ResourcePinMatcher.Match("CopperCopper"));
        // The prefix is removed once: "CopperCopper" minus "Copper" leaves "Copper", which
        // matches. Without the prefix, the second Copper follows a letter.
        Assert.Equal("Copper", ResourcePinMatcher.Match("CopperCopper", prefix: "Copper").Id);
        // The prefix "X" does not strip the lower-case "x", and "Copper" inside "xCopper" follows
        // a letter, so nothing matches.
        Assert.Null(ResourcePinMatcher.Match("xCopper", prefix: "X"));
        // The translate function maps the localization key to the pin's text, so a localized pin
        // name is recognised.
        Assert.Equal("Raspberry", ResourcePinMatcher.Match("Himbeeren", key => key == "$item_raspberries" ? "Himbeeren" : key).Id);
        Assert.Null(ResourcePinMatcher.Match(" "));
    }

    [Fact]
    public void The_master_switch_beats_excludes_which_beat_includes_which_beat_the_toggles()
    {
        using var world = new World().Load();
        var config = world.Config;
        var copper = Definition("Copper");

        config.TrackOresAndVeins.Value = true;
        // The category switch alone is not enough; the item toggle must be on too.
        Assert.False(ResourceRegistry.IsEnabled(copper, config));
        config.MarkCopper.Value = true;
        Assert.True(ResourceRegistry.IsEnabled(copper, config));

        config.TrackOresAndVeins.Value = config.MarkCopper.Value = false;
        config.CustomIncludeFilter.Value = "copper";
        // An include filter naming the resource enables it with both toggles off.
        Assert.True(ResourceRegistry.IsEnabled(copper, config));
        config.CustomExcludeFilter.Value = "rock4_copper";
        // The exclude filter on a prefab name beats the include, but only for that prefab;
        // MineRock_Copper stays enabled.
        Assert.False(ResourceRegistry.IsEnabled(copper, config, "rock4_copper"));
        Assert.True(ResourceRegistry.IsEnabled(copper, config, "MineRock_Copper"));
        config.Enabled.Value = false;
        // With the master switch off, even the included resource is disabled.
        Assert.False(ResourceRegistry.IsEnabled(copper, config));
    }

    [Fact]
    public void Filter_strings_split_on_commas_and_semicolons_trim_and_ignore_case()
    {
        // " Copper ;copper,, Tin;  " gives {copper, tin}. The parts are trimmed, the empty ones
        // dropped, and the two Coppers count once because case is ignored.
        var set = GathererConfig.ParseFilterString(" Copper ;copper,, Tin;  ");

        Assert.Equal(2, set.Count);
        Assert.Contains("TIN", set);
        Assert.Contains("copper", set);
        Assert.Empty(GathererConfig.ParseFilterString(null));
    }

    [Fact]
    public void Duplicates_lie_within_the_radius_on_x_and_z_with_names_that_contain_each_other_ignoring_case()
    {
        var pins = new[] { new PinCheckData(new Vector3(3f, 100f, 4f), "[G] Copper Deposit") };

        // (3, 100, 4) is sqrt(9 + 16) = 5 from the origin on x and z, so it counts at radius 5 but
        // not at 4.9. "copper" is contained in "[G] Copper Deposit", ignoring case.
        Assert.True(GathererManager.CheckDuplicate(new Vector3(), "copper", pins, 5f));
        Assert.True(GathererManager.CheckDuplicate(new Vector3(), "[G] COPPER DEPOSIT", new[] { new PinCheckData(new Vector3(), "Copper") }, 5f));
        Assert.False(GathererManager.CheckDuplicate(new Vector3(), "copper", pins, 4.9f));
        // A name that neither contains nor is contained in the other never counts, however close
        // the pins are.
        Assert.False(GathererManager.CheckDuplicate(new Vector3(), "Tin", pins, 5f));
    }

    [Fact]
    public void The_radar_waits_at_least_a_second_between_scans_and_not_for_a_dead_player()
    {
        using var world = new World().Load();
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;
        world.Config.ProximityScanInterval.Value = 0f;
        Host.Step();
        world.Bush(5f);

        world.Frames(0.5f);
        Assert.Empty(world.Pins);
        // Even with the interval at 0, nothing is pinned after 0.5 s. After 1.1 s in total the
        // bush at 5 is pinned.
        world.Frames(0.6f);
        Assert.Single(world.Pins);

        // With health at 0, three more seconds of frames pin nothing, even though a new bush
        // stands within reach.
        world.Player.m_health = 0f;
        world.Bush(-5f);
        world.Frames(3f);
        Assert.Single(world.Pins);
    }

    [Fact]
    public void Hovering_is_processed_at_most_once_each_half_second()
    {
        using var world = new World().Load();
        world.Config.TrackBerries.Value = world.Config.MarkRaspberry.Value = true;
        world.Config.Mode.Value = DiscoveryMode.InteractAndHover;
        // The second of frames first lets the half-second hover gate open before any bush is
        // hovered.
        world.Frames(1f);

        world.Player.m_hovering = world.Bush(100f).gameObject;
        Host.Step();
        world.Player.m_hovering = world.Bush(200f).gameObject;
        // The bush at 100 is pinned on the first step. The bush at 200 must wait until 0.6 s
        // later, past the 0.5 s gate; 0.3 s is not enough.
        world.Frames(0.3f);
        Assert.Single(world.Pins);
        world.Frames(0.3f);
        Assert.Equal(2, world.Pins.Count);
    }
}
