/*
 * Turns a world object into a map pin when it is a recognized resource. Patches and the proximity
 * scanner pass a GameObject to TryProcessGameObject on the shared instance. That method collects
 * the object's prefab, item and hover names and matches them against ResourceRegistry or the
 * user's custom list. It then picks a merge radius and icon by category, rejects near-duplicates
 * through IsDuplicateExistingPin, and adds the pin to the Minimap. Initialize must run first,
 * because until Config is set every call returns false.
 */
using System;
using System.Collections.Generic;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using ValheimGatherer.Configuration;
using ValheimGatherer.UI;

namespace ValheimGatherer.Core;

/// <summary>
/// Central engine controller for resource discovery, duplicate screening, clean names, and pins.
/// </summary>
public class GathererManager
{

    /// <summary>
    /// Reads the Minimap's non-public m_pins list by field name, so the duplicate check can see
    /// every pin currently on the map.
    /// </summary>
    private static readonly AccessTools.FieldRef<Minimap, List<Minimap.PinData>> PinsFieldRef =
        AccessTools.FieldRefAccess<Minimap, List<Minimap.PinData>>("m_pins");

    private static GathererManager _instance;
    /// <summary>
    /// The instance is created on first access and shared by all callers. Config stays null until
    /// Initialize runs, and each caller tests for that.
    /// </summary>
    public static GathererManager Instance => _instance ?? (_instance = new GathererManager());

    public GathererConfig Config { get; private set; }
    private ManualLogSource _logger;

    /// <summary>
    /// Stores the config and logger used by every later call; calling it again replaces both.
    /// </summary>
    public void Initialize(GathererConfig config, ManualLogSource logger)
    {
        Config = config;
        _logger = logger;
    }

    /// <summary>
    /// Processes a GameObject for potential Gatherer map pinning.
    /// </summary>
    public bool TryProcessGameObject(GameObject go, Vector3? explicitPos = null)
    {
        // Every early return gives false, meaning no pin was placed.
        if (go == null || Config == null || !Config.Enabled.Value) return false;
        if (Minimap.instance == null) return false;

        // Pieces the player built are skipped, so player-made structures never get resource pins.
        var placedPiece = go.GetComponentInParent<Piece>() ?? go.GetComponent<Piece>();
        if (placedPiece != null && placedPiece.IsPlacedByPlayer())
        {
            return false;
        }

        // 1. Gather metadata names
        var rawName = go.name;
        // Instantiated objects carry a "(Clone)" suffix. Cutting its 7 characters turns
        // "Rock(Clone)" into "Rock" so it can match registry prefab names.
        var prefabName = rawName.EndsWith("(Clone)", StringComparison.OrdinalIgnoreCase)
            ? rawName.Substring(0, rawName.Length - 7)
            : rawName;
        
        var hoverName = "";
        var itemPrefabName = "";

        // Check Pickable hover text (e.g., "$hud_raspberry" or "$hud_dandelion")
        var pickable = go.GetComponentInParent<Pickable>() ?? go.GetComponent<Pickable>();
        // A pickable supplies both the item it yields and its hover name; the item prefab name is
        // tried first when matching.
        if (pickable != null)
        {
            if (pickable.m_itemPrefab != null)
            {
                itemPrefabName = pickable.m_itemPrefab.name;
            }
            hoverName = pickable.GetHoverName();
        }

        // Each later lookup runs only while no name has been found, in the order MineRock,
        // MineRock5, Beehive, then any Hoverable, so the first source with a non-empty name wins.
        if (string.IsNullOrEmpty(hoverName))
        {
            var mineRock = go.GetComponentInParent<MineRock>() ?? go.GetComponent<MineRock>();
            if (mineRock != null)
            {
                hoverName = mineRock.m_name;
            }
        }

        if (string.IsNullOrEmpty(hoverName))
        {
            var mineRock5 = go.GetComponentInParent<MineRock5>() ?? go.GetComponent<MineRock5>();
            if (mineRock5 != null)
            {
                hoverName = mineRock5.m_name;
            }
        }

        if (string.IsNullOrEmpty(hoverName))
        {
            var hive = go.GetComponentInParent<Beehive>() ?? go.GetComponent<Beehive>();
            if (hive != null)
            {
                hoverName = hive.m_name;
            }
        }

        if (string.IsNullOrEmpty(hoverName))
        {
            var hoverable = go.GetComponentInParent<Hoverable>() ?? go.GetComponent<Hoverable>();
            if (hoverable != null)
            {
                hoverName = hoverable.GetHoverText();
            }
        }

        var localizedName = hoverName;
        // Localization turns a key such as "$hud_x" into the player's language; without a
        // Localization instance the raw name is used for both matching and pin names.
        if (!string.IsNullOrEmpty(hoverName) && Localization.instance != null)
        {
            localizedName = Localization.instance.Localize(hoverName);
        }

        // 2. Cascade match resource
        ResourceDefinition resource = null;
        // Matching on the yielded item first lets different objects that drop the same item
        // resolve to one resource; the object's own prefab name is only tried if that fails.
        if (!string.IsNullOrEmpty(itemPrefabName))
        {
            resource = ResourceRegistry.Match(itemPrefabName, hoverName, localizedName);
        }
        if (resource == null)
        {
            resource = ResourceRegistry.Match(prefabName, hoverName, localizedName);
        }

        // An unmatched object can still be pinned if the user's custom list contains its prefab,
        // item or localized name. It then gets a one-off Custom definition keyed by the prefab
        // name that is always enabled.
        if (resource == null)
        {
            // Check dynamic user-defined resource names
            if (Config.IsCustomIncluded(prefabName) || 
                (!string.IsNullOrEmpty(itemPrefabName) && Config.IsCustomIncluded(itemPrefabName)) ||
                (!string.IsNullOrEmpty(localizedName) && Config.IsCustomIncluded(localizedName)))
            {
                var display = !string.IsNullOrEmpty(localizedName) ? localizedName : prefabName;
                resource = new ResourceDefinition(
                    id: prefabName, 
                    displayName: display, 
                    cleanShortName: display, 
                    category: ResourceCategory.Custom, 
                    defaultIcon: Config.DefaultPinIcon.Value, 
                    prefabNames: new[] { prefabName }, 
                    localizationKeys: new string[0], 
                    defaultMergeRadius: Config.HerbMergeRadius.Value, 
                    isEnabledFunc: cfg => true);
            }
            else
            {
                return false;
            }
        }

        // Check if resource is enabled in config
        if (!ResourceRegistry.IsEnabled(resource, Config, prefabName, localizedName))
        {
            return false;
        }

        // 3. Compute position
        var position = explicitPos ?? go.transform.position;

        // 4. Resource metadata
        var category = resource.Category;
        // Ores use the ore radius and icon, Special and Beehives share the special settings, and
        // every other category, Custom included, uses the herb radius with the default icon.
        float mergeRadius;
        PinIconType iconType;

        if (category == ResourceCategory.OresAndVeins)
        {
            mergeRadius = Config.OreMergeRadius.Value;
            iconType = Config.OrePinIcon.Value;
        }
        else if (category == ResourceCategory.Special || category == ResourceCategory.Beehives)
        {
            mergeRadius = Config.SpecialMergeRadius.Value;
            iconType = Config.SpecialPinIcon.Value;
        }
        else
        {
            mergeRadius = Config.HerbMergeRadius.Value;
            iconType = Config.DefaultPinIcon.Value;
        }

        // Decide pin name: use CleanShortName by default
        var displayPinName = Config.CleanPinNames.Value ? resource.CleanShortName : resource.DisplayName;
        // With clean names off, a found localized name overrides DisplayName; with them on,
        // CleanShortName is always used.
        if (!string.IsNullOrEmpty(localizedName) && !Config.CleanPinNames.Value)
        {
            displayPinName = localizedName;
        }

        // An empty prefix leaves the name unchanged. The prefix goes only into the stored pin
        // name, not into the duplicate check or the HUD message.
        var finalPinName = string.IsNullOrEmpty(Config.PinNamePrefix.Value)
            ? displayPinName
            : Config.PinNamePrefix.Value + displayPinName;

        // 5. Duplicate Screening of existing pins
        // Duplicate checks are skipped for manual / double-clicked pins
        if (!explicitPos.HasValue && IsDuplicateExistingPin(position, displayPinName, mergeRadius))
        {
            // The check is skipped when an explicit position was given. Because names also match
            // by substring, an existing "G: Copper" still counts as a duplicate of "Copper" under
            // a "G: " prefix.
            return false;
        }

        // 6. Drop pin
        var shouldSave = Config.ShareOnCartographyTable.Value;
        // Owner id 0 is used when there is no local player.
        var ownerId = Player.m_localPlayer != null ? Player.m_localPlayer.GetPlayerID() : 0L;
        var ownerUserId = Splatform.PlatformUserID.None;

        // PinIconType is cast straight to Minimap.PinType, so its values must line up with the
        // game's pin types. The save flag follows the cartography sharing setting at the moment
        // the pin is added.
        var pin = Minimap.instance.AddPin(position, (Minimap.PinType)iconType, finalPinName, shouldSave, false, ownerId, ownerUserId);
        if (pin != null)
        {
            _logger?.LogInfo($"[Gatherer] Added pin '{finalPinName}' at {position} (shared via Cartography: {shouldSave})");

            if (Config.ShowHudNotification.Value)
            {
                GathererNotifications.ShowMarked(displayPinName);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks if an existing minimap pin is a duplicate within the radius.
    /// </summary>
    public bool IsDuplicateExistingPin(Vector3 pos, string resourceName, float radius)
    {
        if (Minimap.instance == null) return false;

        var pins = PinsFieldRef(Minimap.instance);
        if (pins == null) return false;

        // Comparing squared distances avoids a square root. Only x and z are used, so height is
        // ignored: with radius 10, r2 is 100, and a pin 6 east and 8 north sits at exactly 100 and
        // counts.
        float r2 = radius * radius;
        for (int i = 0; i < pins.Count; i++)
        {
            var pin = pins[i];
            if (pin == null) continue;

            float dx = pos.x - pin.m_pos.x;
            float dz = pos.z - pin.m_pos.z;
            if (dx * dx + dz * dz <= r2)
            {
                // Names match when equal ignoring case, when both are null, or when either
                // contains the other, so "Copper" matches an existing "Copper deposit".
                if (string.Equals(pin.m_name, resourceName, StringComparison.OrdinalIgnoreCase) ||
                    (!string.IsNullOrEmpty(pin.m_name) && !string.IsNullOrEmpty(resourceName) &&
                     (pin.m_name.IndexOf(resourceName, StringComparison.OrdinalIgnoreCase) >= 0 ||
                      resourceName.IndexOf(pin.m_name, StringComparison.OrdinalIgnoreCase) >= 0)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Applies the same radius and name rule as IsDuplicateExistingPin to caller-supplied
    /// PinCheckData instead of the live Minimap, so it needs no game objects.
    /// </summary>
    public static bool CheckDuplicate(Vector3 pos, string resourceName, IEnumerable<PinCheckData> existingPins, float radius)
    {
        float r2 = radius * radius;
        foreach (var pin in existingPins)
        {
            float dx = pos.x - pin.Position.x;
            float dz = pos.z - pin.Position.z;
            if (dx * dx + dz * dz <= r2)
            {
                if (string.Equals(pin.Name, resourceName, StringComparison.OrdinalIgnoreCase) ||
                    (!string.IsNullOrEmpty(pin.Name) && !string.IsNullOrEmpty(resourceName) &&
                     (pin.Name.IndexOf(resourceName, StringComparison.OrdinalIgnoreCase) >= 0 ||
                      resourceName.IndexOf(pin.Name, StringComparison.OrdinalIgnoreCase) >= 0)))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
