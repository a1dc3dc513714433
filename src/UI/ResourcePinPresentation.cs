/*
 * Changes how resource pins look on the map. On each UpdatePins pass, Apply matches pin names to
 * resources, hides disabled ones and swaps in item icons, recording each pin's prior state first.
 * Restore undoes those changes, and Reset also empties the caches. A cached null marks a known
 * miss.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;
using ValheimGatherer.Configuration;
using ValheimGatherer.Core;

namespace ValheimGatherer.UI;

public static class ResourcePinPresentation
{
    private static readonly AccessTools.FieldRef<Minimap, List<Minimap.PinData>> Pins = AccessTools.FieldRefAccess<Minimap, List<Minimap.PinData>>("m_pins");
    /// <summary>
    /// Keyed by pin name; cleared when the prefix changes, on Reset, or once it holds 4096 entries.
    /// </summary>
    private static readonly Dictionary<string, ResourceDefinition?> Matches = new();
    private static readonly Dictionary<string, Sprite?> Icons = new();
    /// <summary>
    /// Restore must run before the next Apply; otherwise an altered sprite would be recorded as the
    /// pin's original.
    /// </summary>
    private static readonly List<VisualState> Changed = new();
    /// <summary>
    /// Maps resource ids to the item prefab whose icon represents them; ids not listed get no icon.
    /// </summary>
    private static readonly Dictionary<string, string> ItemNames = new()
    {
        ["Mushroom"] = "Mushroom", ["MushroomYellow"] = "MushroomYellow", ["MushroomBlue"] = "MushroomBlue",
        ["Magecap"] = "MushroomMagecap", ["JotunPuffs"] = "MushroomJotunPuffs", ["SmokePuff"] = "MushroomSmokePuff",
        ["Raspberry"] = "Raspberry", ["Blueberry"] = "Blueberries", ["Cloudberry"] = "Cloudberry",
        ["Thistle"] = "Thistle", ["Dandelion"] = "Dandelion", ["CarrotSeeds"] = "CarrotSeeds",
        ["TurnipSeeds"] = "TurnipSeeds", ["OnionSeeds"] = "OnionSeeds", ["Fiddlehead"] = "Fiddleheadfern",
        ["Barley"] = "Barley", ["Flax"] = "Flax", ["Copper"] = "CopperOre", ["Tin"] = "TinOre", ["Silver"] = "SilverOre",
        ["IronMudpile"] = "IronScrap", ["Obsidian"] = "Obsidian", ["Flametal"] = "FlametalOreNew", ["Beehive"] = "QueenBee"
    };
    private static ObjectDB? _database;
    private static string _prefix = "";

    public static void Restore()
    {
        foreach (var state in Changed)
        {
            state.Restore();
        }
        Changed.Clear();
    }

    public static void Reset()
    {
        Restore();
        Matches.Clear();
        Icons.Clear();
        _database = null;
        _prefix = "";
    }

    public static void Apply(Minimap map)
    {
        var config = GathererManager.Instance.Config;
        if (config == null || !config.Enabled.Value)
        {
            return;
        }

        // A prefix change clears matches because the matcher receives the prefix along with each
        // name.
        if (_prefix != config.PinNamePrefix.Value)
        {
            _prefix = config.PinNamePrefix.Value;
            Matches.Clear();
        }
        // Icons are tied to the ObjectDB they came from, so a new database clears them.
        if (_database != ObjectDB.instance)
        {
            _database = ObjectDB.instance;
            Icons.Clear();
        }

        foreach (var pin in Pins(map))
        {
            // Only the five Icon pin types that have built UI elements are touched.
            if (pin.m_type is not (Minimap.PinType.Icon0 or Minimap.PinType.Icon1 or Minimap.PinType.Icon2 or Minimap.PinType.Icon3 or Minimap.PinType.Icon4)
                || pin.m_uiElement == null || pin.m_iconElement == null)
            {
                continue;
            }

            if (!Matches.TryGetValue(pin.m_name, out var resource))
            {
                resource = ResourcePinMatcher.Match(pin.m_name, key => Localization.instance != null ? Localization.instance.Localize(key) : key, _prefix);
                if (Matches.Count >= 4096)
                {
                    Matches.Clear();
                }
                Matches[pin.m_name] = resource;
            }
            if (resource == null)
            {
                continue;
            }

            // A resource with no visibility entry counts as visible.
            var visible = !config.ResourceVisibility.TryGetValue(resource.Id, out var visibility) || visibility.Value;
            var icon = config.UseResourceIcons.Value ? GetIcon(resource) : null;
            // A visible pin with no icon needs no change, so no state is recorded for it.
            if (visible && icon == null)
            {
                continue;
            }

            Changed.Add(new VisualState(pin));
            if (!visible)
            {
                pin.m_uiElement.gameObject.SetActive(false);
                if (pin.m_NamePinData?.PinNameGameObject != null)
                {
                    pin.m_NamePinData.PinNameGameObject.SetActive(false);
                }
            }
            else
            {
                pin.m_iconElement.sprite = icon!;
            }
        }
    }

    private static Sprite? GetIcon(ResourceDefinition resource)
    {
        // Returns null until Apply has seen an ObjectDB. A missing prefab, ItemDrop or icon list
        // also gives null, which is cached per resource id.
        if (_database == null)
        {
            return null;
        }
        if (Icons.TryGetValue(resource.Id, out var cached))
        {
            return cached;
        }

        Sprite? sprite = null;
        if (ItemNames.TryGetValue(resource.Id, out var itemName))
        {
            var prefab = _database.GetItemPrefab(itemName);
            var item = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
            if (item != null && item.m_itemData.m_shared.m_icons.Length > 0)
            {
                sprite = item.m_itemData.GetIcon();
            }
        }
        Icons[resource.Id] = sprite;
        return sprite;
    }

    private readonly struct VisualState
    {
        public readonly GameObject? Marker;
        public readonly GameObject? Label;
        public readonly bool MarkerActive;
        public readonly bool LabelActive;
        public readonly Image Image;
        public readonly Sprite? Sprite;

        public VisualState(Minimap.PinData pin)
        {
            Marker = pin.m_uiElement.gameObject;
            Label = pin.m_NamePinData?.PinNameGameObject;
            MarkerActive = Marker.activeSelf;
            LabelActive = Label != null && Label.activeSelf;
            Image = pin.m_iconElement;
            Sprite = Image.sprite;
        }

        /// <summary>
        /// Each reference is null-checked because the pin's objects may have been destroyed since
        /// capture.
        /// </summary>
        public void Restore()
        {
            if (Marker != null) Marker.SetActive(MarkerActive);
            if (Label != null) Label.SetActive(LabelActive);
            if (Image != null) Image.sprite = Sprite;
        }
    }
}
