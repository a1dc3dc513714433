/*
 * Resolves a pin label to a registered resource by trying each definition's Id, names,
 * localization keys and their translations as case-insensitive suffixes, after cutting off an
 * optional ordinal prefix; the longest suffix wins and null means none fit.
 */
using System;

namespace ValheimGatherer.Core
{
    public static class ResourcePinMatcher
    {
        public static ResourceDefinition Match(string name, Func<string, string> localize = null, string prefix = "")
        {
            if (string.IsNullOrWhiteSpace(name)) return null;

            if (!string.IsNullOrEmpty(prefix) && name.StartsWith(prefix, StringComparison.Ordinal))
            {
                name = name.Substring(prefix.Length);
            }

            ResourceDefinition result = null;
            int longestMatch = 0;

            foreach (var res in ResourceRegistry.AllDefinitions)
            {
                TryMatch(res, res.Id);
                TryMatch(res, res.DisplayName);
                TryMatch(res, res.CleanShortName);
                foreach (var key in res.LocalizationKeys)
                {
                    TryMatch(res, key);
                    if (localize != null) TryMatch(res, localize(key));
                }
            }

            return result;

            void TryMatch(ResourceDefinition resource, string candidate)
            {
                // Only strictly longer candidates replace the result, so an equal-length tie keeps
                // the definition registered earlier.
                if (string.IsNullOrEmpty(candidate) || candidate.Length <= longestMatch) return;
                if (!name.EndsWith(candidate, StringComparison.OrdinalIgnoreCase)) return;
                
                int boundary = name.Length - candidate.Length;
                // The match must begin the name or follow whitespace or ']': in "[Pin] Yellow
                // Mushroom" the 15-char display name wins, and the later "Mushroom" (8) is
                // rejected by the length check above.
                if (boundary != 0 && !Char.IsWhiteSpace(name[boundary - 1]) && name[boundary - 1] != ']') return;

                longestMatch = candidate.Length;
                result = resource;
            }
        }
    }
}
