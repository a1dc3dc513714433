/*
 * Describes one trackable resource: its names, category, default icon, merge radius, and a
 * function that reads its on/off switch from GathererConfig. Matches decides whether a world
 * object is this resource. It is given the object's prefab name, hover (localization) key and
 * localized name, and tests them in a fixed order of strictness. The first test that succeeds
 * returns true.
 */
using System;
using ValheimGatherer.Configuration;

namespace ValheimGatherer.Core;

public class ResourceDefinition
{
    public string Id { get; }
    public string DisplayName { get; }
    public string CleanShortName { get; }
    public ResourceCategory Category { get; }
    public PinIconType DefaultIcon { get; }
    public string[] PrefabNames { get; }
    public string[] LocalizationKeys { get; }
    public float DefaultMergeRadius { get; }
    /// <summary>
    /// Matches never calls this; the definition only stores it for whoever decides whether the
    /// resource is enabled.
    /// </summary>
    public Func<GathererConfig, bool> IsEnabledFunc { get; }

    public ResourceDefinition(
        string id,
        string displayName,
        string cleanShortName,
        ResourceCategory category,
        PinIconType defaultIcon,
        string[] prefabNames,
        string[] localizationKeys,
        float defaultMergeRadius,
        Func<GathererConfig, bool> isEnabledFunc)
    {
        Id = id;
        DisplayName = displayName;
        CleanShortName = cleanShortName;
        Category = category;
        DefaultIcon = defaultIcon;
        // The arrays are kept by reference, not copied, so changing a passed array later changes
        // what Matches tests.
        PrefabNames = prefabNames;
        LocalizationKeys = localizationKeys;
        DefaultMergeRadius = defaultMergeRadius;
        IsEnabledFunc = isEnabledFunc;
    }

    /// <summary>
    /// Tests run from strictest to loosest: localization key, exact prefab name, localized name,
    /// then a prefab name followed by "_" or "(".
    /// </summary>
    public bool Matches(string prefabName, string hoverName, string localizedName)
    {
        // Exact Match by Localization Key
        if (!string.IsNullOrEmpty(hoverName))
        {
            // LocalizationKeys and PrefabNames must not be null, because foreach over a null array
            // throws. An empty array simply matches nothing.
            foreach (var key in LocalizationKeys)
            {
                if (string.Equals(hoverName, key, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
        }

        // Exact Match by Prefab Name
        if (!string.IsNullOrEmpty(prefabName))
        {
            foreach (var pf in PrefabNames)
            {
                if (string.Equals(prefabName, pf, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
        }

        // Exact Match by Localized Name
        if (!string.IsNullOrEmpty(localizedName))
        {
            // A localized name counts if it equals either DisplayName or CleanShortName, ignoring
            // case.
            if (string.Equals(localizedName, DisplayName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(localizedName, CleanShortName, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        // Prefix Match by Prefab Name
        if (!string.IsNullOrEmpty(prefabName))
        {
            foreach (var pf in PrefabNames)
            {
                // The separator is required. "Pickable_Raspberry_2" and "Pickable_Raspberry(1)"
                // match the prefab "Pickable_Raspberry", but "Pickable_RaspberryBush" does not.
                if (prefabName.StartsWith(pf + "_", StringComparison.OrdinalIgnoreCase) ||
                    prefabName.StartsWith(pf + "(", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }

        // Null or empty values on all three inputs fall through every test to false.
        return false;
    }
}
