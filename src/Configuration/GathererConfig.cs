/*
 * Binds the mod's settings to a BepInEx ConfigFile in numbered sections. It also keeps parsed
 * copies of the two free-text filter lists so that lookups don't reparse the text. The constructor
 * binds the fixed entries first, then the map display toggle, then one visibility toggle per
 * registered resource definition, and last parses the filters. The parsed include and exclude sets
 * are rebuilt when either filter entry changes or the file is reloaded, so IsCustomIncluded and
 * IsCustomExcluded read the sets built from the latest text. The two enums in this file supply the
 * value types of the discovery mode and pin icon settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using UnityEngine;
using ValheimGatherer.Core;

namespace ValheimGatherer.Configuration
{
    /// <summary>
    /// Chooses which triggers mark a resource; the descriptions are on the DiscoveryMode setting in
    /// InitConfig. InteractAndProximity is the default, and proximity scanning uses ProximityRadius
    /// and ProximityScanInterval.
    /// </summary>
    public enum DiscoveryMode
    {
        InteractOnly,
        InteractAndProximity,
        InteractAndHover,
        All
    }

    /// <summary>
    /// Dot is the default icon for general resources. The first four members take the values 0 to 3
    /// in order, but Portal is fixed at 6, so the values are not contiguous. Any code that converts
    /// these by number depends on those exact values.
    /// </summary>
    public enum PinIconType
    {
        Fireplace,
        House,
        Hammer,
        Dot,
        Portal = 6
    }

    /// <summary>
    /// Each property has a private setter and is assigned once during construction. Other code
    /// shares these entries and reads or writes their Value, instead of replacing the entry
    /// objects.
    /// </summary>
    public class GathererConfig
    {
        // 0. General
        public ConfigEntry<bool> Enabled { get; private set; }
        /// <summary>
        /// Defaults to F8, and the setting description names that key, so change both together.
        /// </summary>
        public ConfigEntry<KeyCode> ToggleUiKey { get; private set; }
        public ConfigEntry<DiscoveryMode> Mode { get; private set; }
        public ConfigEntry<bool> ShareOnCartographyTable { get; private set; }
        public ConfigEntry<bool> ShowHudNotification { get; private set; }
        /// <summary>
        /// Defaults to an empty string, which adds nothing in front of pin names.
        /// </summary>
        public ConfigEntry<string> PinNamePrefix { get; private set; }
        public ConfigEntry<bool> CleanPinNames { get; private set; }

        // 1. Pin Settings
        public ConfigEntry<PinIconType> DefaultPinIcon { get; private set; }
        public ConfigEntry<PinIconType> OrePinIcon { get; private set; }
        public ConfigEntry<PinIconType> SpecialPinIcon { get; private set; }
        /// <summary>
        /// Merge radii are in meters, with defaults of 10 for herbs, 20 for ores and 15 for special
        /// POIs. The larger ore value reflects that a single vein can span a wide area.
        /// </summary>
        public ConfigEntry<float> HerbMergeRadius { get; private set; }
        public ConfigEntry<float> OreMergeRadius { get; private set; }
        public ConfigEntry<float> SpecialMergeRadius { get; private set; }

        // 2. Proximity Radar
        public ConfigEntry<float> ProximityRadius { get; private set; }
        /// <summary>
        /// Seconds between proximity scans, 2 by default; lower values cost more work per second.
        /// </summary>
        public ConfigEntry<float> ProximityScanInterval { get; private set; }

        // 3. Categories
        public ConfigEntry<bool> TrackMushrooms { get; private set; }
        public ConfigEntry<bool> TrackBerries { get; private set; }
        public ConfigEntry<bool> TrackHerbsAndPlants { get; private set; }
        public ConfigEntry<bool> TrackFarmingCrops { get; private set; }
        public ConfigEntry<bool> TrackOresAndVeins { get; private set; }
        public ConfigEntry<bool> TrackBeehives { get; private set; }
        public ConfigEntry<bool> TrackSpecial { get; private set; }

        // 4. Specific Resources - Mushrooms
        public ConfigEntry<bool> MarkRedMushroom { get; private set; }
        public ConfigEntry<bool> MarkYellowMushroom { get; private set; }
        public ConfigEntry<bool> MarkBlueMushroom { get; private set; }
        public ConfigEntry<bool> MarkMagecap { get; private set; }
        public ConfigEntry<bool> MarkJotunPuffs { get; private set; }
        public ConfigEntry<bool> MarkSmokePuff { get; private set; }

        // 5. Berries
        public ConfigEntry<bool> MarkRaspberry { get; private set; }
        public ConfigEntry<bool> MarkBlueberry { get; private set; }
        public ConfigEntry<bool> MarkCloudberry { get; private set; }
        public ConfigEntry<bool> MarkLingonberry { get; private set; }

        // 6. Herbs & Plants
        public ConfigEntry<bool> MarkThistle { get; private set; }
        public ConfigEntry<bool> MarkDandelion { get; private set; }
        public ConfigEntry<bool> MarkCarrotSeeds { get; private set; }
        public ConfigEntry<bool> MarkTurnipSeeds { get; private set; }
        public ConfigEntry<bool> MarkOnionSeeds { get; private set; }
        public ConfigEntry<bool> MarkFiddlehead { get; private set; }
        public ConfigEntry<bool> MarkBarley { get; private set; }
        public ConfigEntry<bool> MarkFlax { get; private set; }
        public ConfigEntry<bool> MarkKaleSeeds { get; private set; }
        public ConfigEntry<bool> MarkOatSeeds { get; private set; }
        public ConfigEntry<bool> MarkTimberwoodCone { get; private set; }

        // 7. Ores & Veins
        public ConfigEntry<bool> MarkCopper { get; private set; }
        public ConfigEntry<bool> MarkTin { get; private set; }
        public ConfigEntry<bool> MarkSilver { get; private set; }
        public ConfigEntry<bool> MarkIronMudpile { get; private set; }
        public ConfigEntry<bool> MarkObsidian { get; private set; }
        public ConfigEntry<bool> MarkFlametal { get; private set; }

        // 8. Special POIs
        public ConfigEntry<bool> MarkBeehive { get; private set; }
        public ConfigEntry<bool> MarkVegvisir { get; private set; }
        public ConfigEntry<bool> MarkSurtlingSpawner { get; private set; }
        public ConfigEntry<bool> MarkAncientRoot { get; private set; }

        // 9. Advanced Filters
        public ConfigEntry<string> CustomIncludeFilter { get; private set; }
        public ConfigEntry<string> CustomExcludeFilter { get; private set; }

        // 10. Map Display
        public ConfigEntry<bool> UseResourceIcons { get; private set; }

        // 11. Resource Visibility — show/hide the existing tracked pins per resource
        private readonly Dictionary<string, ConfigEntry<bool>> _resourceVisibility = new Dictionary<string, ConfigEntry<bool>>();
        /// <summary>
        /// A read-only live view of the private dictionary, keyed by each definition's Id, so
        /// callers can read and flip the toggles but cannot add or remove keys.
        /// </summary>
        public IReadOnlyDictionary<string, ConfigEntry<bool>> ResourceVisibility => _resourceVisibility;

        /// <summary>
        /// Both sets use ordinal case-insensitive comparison, so "copper" matches "Copper".
        /// UpdateParsedFilters replaces them as whole objects rather than changing them in place.
        /// </summary>
        private HashSet<string> _parsedIncludes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private HashSet<string> _parsedExcludes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The order matters: the fixed entries must exist before the filters are parsed, and the
        /// visibility toggles depend on the resource registry being readable at construction time.
        /// </summary>
        public GathererConfig(ConfigFile config)
        {
            // Also attaches the SettingChanged handlers for the two filter entries, so later edits
            // reparse the lists.
            InitConfig(config);

            UseResourceIcons = config.Bind("10 - Map Display", "UseResourceIcons", true,
                "Display item images on resource pins recognized by name. Saved/shared pins retain their standard icons.");

            // Show/hide toggles for resources tracked by default. These only change which pins are
            // displayed — underlying tracked/saved/shared pins are not removed or modified.
            foreach (var def in ResourceRegistry.AllDefinitions)
            {
                // One toggle per definition, all defaulting to visible, stored under the
                // definition's Id as both dictionary key and config key. If an Id repeats, the
                // later entry replaces the earlier one in the dictionary.
                _resourceVisibility[def.Id] = config.Bind("11 - Resource Visibility", def.Id, true,
                    "Show " + def.DisplayName + " pins on the world map and minimap. Does not change tracking, saving or sharing.");
            }

            // The change handlers were attached only after binding, so the values read from the
            // file at startup are parsed here.
            UpdateParsedFilters();
            // A reload from disk rebuilds both sets together, in addition to the per-entry
            // handlers.
            config.ConfigReloaded += (s, e) => UpdateParsedFilters();
        }

        /// <summary>
        /// Defines every fixed setting with its section, key, default and description. Every
        /// category and per-resource Mark toggle defaults to false, so nothing is tracked that way
        /// until the user enables it.
        /// </summary>
        private void InitConfig(ConfigFile config)
        {
            Enabled = config.Bind("0 - General", "Enabled", true,
                "Master switch to enable or disable the Gatherer mod.");
                
            ToggleUiKey = config.Bind("0 - General", "ToggleUiKey", KeyCode.F8,
                "Keyboard shortcut to open and close the interactive in-game Gatherer resource tracking menu (Default: F8).");

            Mode = config.Bind("0 - General", "DiscoveryMode", DiscoveryMode.InteractAndProximity,
                "Discovery mode: InteractOnly (when picked/mined), InteractAndProximity (auto-marks nearby nodes), InteractAndHover (when looking at nodes), or All.");

            ShareOnCartographyTable = config.Bind("0 - General", "ShareOnCartographyTable", true,
                "When true, markings are saved and automatically shared to other players via the in-game Cartography Table.");

            ShowHudNotification = config.Bind("0 - General", "ShowHudNotification", true,
                "Display a notification in top-left HUD when a new resource is marked.");

            // Prefixes such as "[G] " are added as typed, including any trailing space.
            PinNamePrefix = config.Bind("0 - General", "PinNamePrefix", "",
                "Optional prefix added to pin names (e.g. '[G] ' or empty for clean name).");

            CleanPinNames = config.Bind("0 - General", "CleanPinNames", true,
                "Shortens redundant names (e.g. 'Copper' instead of 'Copper deposit', 'Tin' instead of 'Tin deposit').");

            DefaultPinIcon = config.Bind("1 - Pin Settings", "DefaultPinIcon", PinIconType.Dot,
                "Pin icon used for general resources like mushrooms, berries, and herbs (Dot, Fireplace, House, Hammer, Portal).");

            OrePinIcon = config.Bind("1 - Pin Settings", "OrePinIcon", PinIconType.Hammer,
                "Pin icon used for ore deposits and mineral veins.");

            SpecialPinIcon = config.Bind("1 - Pin Settings", "SpecialPinIcon", PinIconType.Fireplace,
                "Pin icon used for special POIs like wild beehives and vegvisirs.");

            HerbMergeRadius = config.Bind("1 - Pin Settings", "HerbMergeRadius", 10f,
                "Minimum distance in meters between pins of the same herb/mushroom/berry. Prevents duplicate pins within clusters.");

            OreMergeRadius = config.Bind("1 - Pin Settings", "OreMergeRadius", 20f,
                "Minimum distance in meters between pins of the same ore deposit. Prevents duplicate pins for large veins.");

            SpecialMergeRadius = config.Bind("1 - Pin Settings", "SpecialMergeRadius", 15f,
                "Minimum distance in meters for special POIs like beehives.");

            ProximityRadius = config.Bind("2 - Proximity Radar", "ProximityRadius", 15f,
                "Radius around the player to scan for unpinned resources when using proximity discovery (WoW Gatherer radar style).");

            ProximityScanInterval = config.Bind("2 - Proximity Radar", "ProximityScanInterval", 2f,
                "Interval in seconds between proximity scans. Higher values improve performance, lower values spot nodes faster.");

            // These category switches sit alongside the per-resource Mark toggles further down,
            // and both default to off.
            TrackMushrooms = config.Bind("3 - Categories", "TrackMushrooms", false,
                "Enable or disable tracking all mushrooms.");

            TrackBerries = config.Bind("3 - Categories", "TrackBerries", false,
                "Enable or disable tracking all berries.");

            TrackHerbsAndPlants = config.Bind("3 - Categories", "TrackHerbsAndPlants", false,
                "Enable or disable tracking wild plants and herbs.");

            TrackFarmingCrops = config.Bind("3 - Categories", "TrackFarmingCrops", false,
                "Enable or disable tracking wild and cultivated crops (e.g. barley, flax).");

            TrackOresAndVeins = config.Bind("3 - Categories", "TrackOresAndVeins", false,
                "Enable or disable tracking all ore veins and mineral deposits.");

            TrackBeehives = config.Bind("3 - Categories", "TrackBeehives", false,
                "Enable or disable tracking wild beehives.");

            TrackSpecial = config.Bind("3 - Categories", "TrackSpecial", false,
                "Enable or disable tracking special POIs (vegvisir, surtling spawner, ancient roots).");

            // Mushrooms
            MarkRedMushroom = config.Bind("4 - Specific Resources - Mushrooms", "RedMushroom", false,
                "Mark standard red mushrooms.");
            // Config keys drop the Mark prefix of the property names, for example RedMushroom for
            // MarkRedMushroom. If a key is renamed, it starts again from its default instead of
            // keeping the value saved under the old key.
            MarkYellowMushroom = config.Bind("4 - Specific Resources - Mushrooms", "YellowMushroom", false,
                "Mark yellow mushrooms found in dungeons, caves, and crypts.");
            MarkBlueMushroom = config.Bind("4 - Specific Resources - Mushrooms", "BlueMushroom", false,
                "Mark blue mushrooms.");
            MarkMagecap = config.Bind("4 - Specific Resources - Mushrooms", "Magecap", false,
                "Mark Magecap mushrooms (Mistlands).");
            MarkJotunPuffs = config.Bind("4 - Specific Resources - Mushrooms", "JotunPuffs", false,
                "Mark Jotun Puffs mushrooms (Mistlands).");
            MarkSmokePuff = config.Bind("4 - Specific Resources - Mushrooms", "SmokePuff", false,
                "Mark Smoke Puff mushrooms (Ashlands).");

            // Berries
            MarkRaspberry = config.Bind("5 - Specific Resources - Berries", "Raspberry", false,
                "Mark raspberry bushes (Meadows).");
            MarkBlueberry = config.Bind("5 - Specific Resources - Berries", "Blueberry", false,
                "Mark blueberry bushes (Black Forest).");
            MarkCloudberry = config.Bind("5 - Specific Resources - Berries", "Cloudberry", false,
                "Mark cloudberry bushes (Plains).");
            MarkLingonberry = config.Bind("5 - Specific Resources - Berries", "Lingonberry", false,
                "Mark lingonberry bushes.");

            // Herbs and Plants
            MarkThistle = config.Bind("6 - Specific Resources - Herbs and Plants", "Thistle", false,
                "Mark glowing thistle (Black Forest / Swamp).");
            MarkDandelion = config.Bind("6 - Specific Resources - Herbs and Plants", "Dandelion", false,
                "Mark dandelions (Meadows).");
            MarkCarrotSeeds = config.Bind("6 - Specific Resources - Herbs and Plants", "CarrotSeeds", false,
                "Mark wild seed carrots (Black Forest).");
            MarkTurnipSeeds = config.Bind("6 - Specific Resources - Herbs and Plants", "TurnipSeeds", false,
                "Mark wild seed turnips (Swamp).");
            MarkOnionSeeds = config.Bind("6 - Specific Resources - Herbs and Plants", "OnionSeeds", false,
                "Mark wild seed onions (Mountain chests/wild).");
            MarkFiddlehead = config.Bind("6 - Specific Resources - Herbs and Plants", "Fiddlehead", false,
                "Mark fiddleheads (Ashlands).");
            MarkBarley = config.Bind("6 - Specific Resources - Herbs and Plants", "Barley", false,
                "Mark barley (Plains).");
            MarkFlax = config.Bind("6 - Specific Resources - Herbs and Plants", "Flax", false,
                "Mark flax (Plains).");
            MarkKaleSeeds = config.Bind("6 - Specific Resources - Herbs and Plants", "KaleSeeds", false,
                "Mark wild kale seeds.");
            MarkOatSeeds = config.Bind("6 - Specific Resources - Herbs and Plants", "OatSeeds", false,
                "Mark wild oat seeds.");
            MarkTimberwoodCone = config.Bind("6 - Specific Resources - Herbs and Plants", "TimberwoodCone", false,
                "Mark timberwood cones.");

            // Ores and Veins
            MarkCopper = config.Bind("7 - Specific Resources - Ores", "CopperDeposit", false,
                "Mark copper deposits (Black Forest). Set to true if you want to track copper!");
            MarkTin = config.Bind("7 - Specific Resources - Ores", "TinDeposit", false,
                "Mark tin deposits (Black Forest shorelines).");
            // Ore keys keep the in-game node wording (SilverVein, IronMuddyScrapPile), so they do
            // not match their property names.
            MarkSilver = config.Bind("7 - Specific Resources - Ores", "SilverVein", false,
                "Mark silver veins (Mountains).");
            MarkIronMudpile = config.Bind("7 - Specific Resources - Ores", "IronMuddyScrapPile", false,
                "Mark muddy scrap piles (Swamp Sunken Crypts / Swamp ground).");
            MarkObsidian = config.Bind("7 - Specific Resources - Ores", "Obsidian", false,
                "Mark obsidian deposits (Mountains).");
            MarkFlametal = config.Bind("7 - Specific Resources - Ores", "FlametalOre", false,
                "Mark flametal / meteorite ore deposits (Ashlands).");

            // Special
            MarkBeehive = config.Bind("8 - Specific Resources - Special", "Beehive", false,
                "Mark wild beehives found in abandoned buildings.");
            MarkVegvisir = config.Bind("8 - Specific Resources - Special", "Vegvisir", false,
                "Mark Vegvisir runestones.");
            MarkSurtlingSpawner = config.Bind("8 - Specific Resources - Special", "SurtlingSpawner", false,
                "Mark fire geysers / surtling spawners (Swamp / Ashlands).");
            MarkAncientRoot = config.Bind("8 - Specific Resources - Special", "AncientRoot", false,
                "Mark ancient roots / sap roots (Mistlands).");

            // Filters
            CustomIncludeFilter = config.Bind("9 - Advanced Filters", "CustomIncludeFilter", "",
                "Comma-separated list of prefab names or localized names to always mark, e.g. 'DragonEgg, GoblinTotem'.");

            // The exclude filter accepts the same separators and matching rules as the include
            // filter, through ParseFilterString.
            CustomExcludeFilter = config.Bind("9 - Advanced Filters", "CustomExcludeFilter", "",
                "Comma-separated list of prefab names or localized names to never mark, e.g. 'Copper, Stone, Flint'.");

            // Each handler reparses both lists, not just the one that changed, which keeps the two
            // sets in step.
            CustomIncludeFilter.SettingChanged += (s, e) => UpdateParsedFilters();
            CustomExcludeFilter.SettingChanged += (s, e) => UpdateParsedFilters();
        }

        /// <summary>
        /// The null-conditional reads pass null to ParseFilterString if an entry is not yet bound,
        /// and that produces an empty set rather than an exception.
        /// </summary>
        private void UpdateParsedFilters()
        {
            _parsedIncludes = ParseFilterString(CustomIncludeFilter?.Value);
            _parsedExcludes = ParseFilterString(CustomExcludeFilter?.Value);
        }

        /// <summary>
        /// Splits on commas and semicolons, trims each piece, and drops the blank ones. For
        /// example, "Copper; Stone,, flint ,  " becomes {"Copper", "Stone", "flint"}. Names that
        /// differ only in case collapse into one entry. Null or whitespace-only input gives an
        /// empty set.
        /// </summary>
        public static HashSet<string> ParseFilterString(string? filter)
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(filter))
                return set;

            // RemoveEmptyEntries drops pieces like the empty one between ",," but keeps
            // whitespace-only pieces. Those pieces are caught after trimming, by the check below.
            var parts = filter.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var p in parts)
            {
                var trimmed = p.Trim();
                if (!string.IsNullOrEmpty(trimmed))
                {
                    // Add ignores a duplicate, so repeating a name has no effect.
                    set.Add(trimmed);
                }
            }
            return set;
        }

        /// <summary>
        /// Needs an exact whole-name match, ignoring case. No substring match is done, and the name
        /// is not trimmed, so " Copper" does not match Copper. Blank names never match.
        /// </summary>
        public bool IsCustomIncluded(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;
            return _parsedIncludes.Contains(name);
        }

        /// <summary>
        /// Uses the same rules as IsCustomIncluded, but checks the exclude set. Which check wins
        /// when a name is in both sets is decided by the caller.
        /// </summary>
        public bool IsCustomExcluded(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;
            return _parsedExcludes.Contains(name);
        }
    }
}
