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
            if (string.Equals(localizedName, DisplayName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(localizedName, CleanShortName, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        // Contains or Prefix/Suffix Match by Prefab Name
        if (!string.IsNullOrEmpty(prefabName))
        {
            foreach (var pf in PrefabNames)
            {
                if (prefabName.StartsWith(pf + "_", StringComparison.OrdinalIgnoreCase) ||
                    prefabName.StartsWith(pf + "(", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }

        return false;
    }
}

public static class ResourcePinMatcher
{
    /// <summary>
    /// Picks the resource whose id, name or key, localized or not, is the longest match at the end
    /// of the pin name. A match must start the text or follow whitespace or "]". Example: with the
    /// prefix removed, "[x] Copper" matches "Copper" but "MyCopper" does not.
    /// </summary>
    public static ResourceDefinition Match(string name, Func<string, string> localize = null, string prefix = "")
    {
        var text = name;
        if (string.IsNullOrWhiteSpace(text)) return null;
        // The prefix is compared case-sensitively and removed only once.
        if (!string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, StringComparison.Ordinal))
        {
            text = text.Substring(prefix.Length);
        }

        ResourceDefinition result = null;
        int longestMatch = 0;

        void Update(ResourceDefinition resource, string candidate)
        {
            // Only longer matches replace the current one, so on equal lengths the earlier
            // definition wins.
            if (string.IsNullOrEmpty(candidate) || candidate.Length <= longestMatch ||
                !text.EndsWith(candidate, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            int start = text.Length - candidate.Length;
            if (start > 0 && !char.IsWhiteSpace(text[start - 1]) && text[start - 1] != ']')
            {
                return;
            }

            longestMatch = candidate.Length;
            result = resource;
        }

        foreach (var resource in ResourceRegistry.AllDefinitions)
        {
            Update(resource, resource.Id);
            Update(resource, resource.DisplayName);
            Update(resource, resource.CleanShortName);
            foreach (var key in resource.LocalizationKeys)
            {
                Update(resource, key);
                if (localize != null)
                {
                    Update(resource, localize(key));
                }
            }
        }

        return result;
    }
}
