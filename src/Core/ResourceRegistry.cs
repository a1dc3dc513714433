/*
 * Holds the ordered list of gatherable resource definitions and decides whether each one should be
 * pinned. The static constructor fills the list once, before any static member is used, so the
 * defaults always come before entries added through Register. Lookups here return the first hit in
 * registration order, and ResourcePinMatcher also uses that order to break ties. IsEnabled checks
 * the master switch, then the custom exclude list, then the custom include list, and finally each
 * definition's own category-and-item predicate.
 */
using System.Collections.Generic;
using ValheimGatherer.Configuration;

namespace ValheimGatherer.Core
{
    /// <summary>
    /// All members are static, so every caller shares one registry for the whole process.
    /// </summary>
    public class ResourceRegistry
    {
        /// <summary>
        /// Single shared store filled by RegisterDefaults and Register; its order is the lookup
        /// priority, and AllDefinitions hands it out without copying.
        /// </summary>
        private static readonly List<ResourceDefinition> Definitions = new List<ResourceDefinition>();

        /// <summary>
        /// Runs once before the first access to any static member, so even the first Register or
        /// AllDefinitions call already sees the defaults.
        /// </summary>
        static ResourceRegistry()
        {
            RegisterDefaults();
        }

        /// <summary>
        /// Each entry passes an id, a display name, a short name, a category, a pin icon, a string
        /// array, a localization-key array, a number and a config predicate. Every predicate here
        /// requires both its category toggle and its own item toggle. The order within this method
        /// sets which entry wins equal-length matches.
        /// </summary>
        private static void RegisterDefaults()
        {
            // ========================================================
            // MUSHROOMS
            // ========================================================
            Register(new ResourceDefinition("MushroomYellow", "Yellow Mushroom", "Yellow Mushroom", ResourceCategory.Mushrooms, PinIconType.Dot,
                new[] { "Pickable_Mushroom_yellow", "MushroomYellow" },
                new[] { "$item_mushroomyellow" },
                10f, cfg => cfg.TrackMushrooms.Value && cfg.MarkYellowMushroom.Value));

            // The label "Blue Mushroom" (13 chars) outranks the plain entry's "Mushroom" (8) in
            // ResourcePinMatcher by length, whatever the registration order.
            Register(new ResourceDefinition("MushroomBlue", "Blue Mushroom", "Blue Mushroom", ResourceCategory.Mushrooms, PinIconType.Dot,
                new[] { "Pickable_Mushroom_blue", "MushroomBlue" },
                new[] { "$item_mushroomblue" },
                10f, cfg => cfg.TrackMushrooms.Value && cfg.MarkBlueMushroom.Value));

            Register(new ResourceDefinition("Magecap", "Magecap", "Magecap", ResourceCategory.Mushrooms, PinIconType.Dot,
                new[] { "Pickable_Magecap", "Magecap" },
                new[] { "$item_magecap" },
                10f, cfg => cfg.TrackMushrooms.Value && cfg.MarkMagecap.Value));

            Register(new ResourceDefinition("JotunPuffs", "Jotun Puffs", "Jotun Puffs", ResourceCategory.Mushrooms, PinIconType.Dot,
                new[] { "Pickable_JotunPuffs", "JotunPuffs" },
                new[] { "$item_jotunpuffs" },
                10f, cfg => cfg.TrackMushrooms.Value && cfg.MarkJotunPuffs.Value));

            Register(new ResourceDefinition("SmokePuff", "Smoke Puff", "Smoke Puff", ResourceCategory.Mushrooms, PinIconType.Dot,
                new[] { "Pickable_SmokePuff", "SmokePuff" },
                new[] { "$item_smokepuff" },
                10f, cfg => cfg.TrackMushrooms.Value && cfg.MarkSmokePuff.Value));

            // The Id, display name and short name "Mushroom" are the ending of "Yellow Mushroom"
            // and "Blue Mushroom", but ResourcePinMatcher keeps the longer match. This entry is
            // therefore chosen only when no longer name fits, as with "Red Mushroom", and it is
            // gated by MarkRedMushroom.
            Register(new ResourceDefinition("Mushroom", "Mushroom", "Mushroom", ResourceCategory.Mushrooms, PinIconType.Dot,
                new[] { "Pickable_Mushroom", "Mushroom" },
                new[] { "$item_mushroom" },
                10f, cfg => cfg.TrackMushrooms.Value && cfg.MarkRedMushroom.Value));

            // ========================================================
            // BERRIES
            // ========================================================
            Register(new ResourceDefinition("Raspberry", "Raspberries", "Raspberries", ResourceCategory.Berries, PinIconType.Dot,
                new[] { "Pickable_Raspberry", "Raspberry", "Raspberries" },
                new[] { "$item_raspberries" },
                10f, cfg => cfg.TrackBerries.Value && cfg.MarkRaspberry.Value));

            // The Id "Blueberry" differs from the display and short name "Blueberries", so
            // ResourcePinMatcher tries both: "Blueberry" fits a label that ends in the singular,
            // and "Blueberries" one that ends in the plural.
            Register(new ResourceDefinition("Blueberry", "Blueberries", "Blueberries", ResourceCategory.Berries, PinIconType.Dot,
                new[] { "Pickable_Blueberries", "Blueberries" },
                new[] { "$item_blueberries" },
                10f, cfg => cfg.TrackBerries.Value && cfg.MarkBlueberry.Value));

            Register(new ResourceDefinition("Cloudberry", "Cloudberries", "Cloudberries", ResourceCategory.Berries, PinIconType.Dot,
                new[] { "Pickable_Cloudberry", "Cloudberry", "Cloudberries" },
                new[] { "$item_cloudberry" },
                10f, cfg => cfg.TrackBerries.Value && cfg.MarkCloudberry.Value));

            // Two localization keys are listed; ResourcePinMatcher tries each key and, when a
            // localize function is given, each key's translation too.
            Register(new ResourceDefinition("Lingonberry", "Lingonberries", "Lingonberries", ResourceCategory.Berries, PinIconType.Dot,
                new[] { "Pickable_Lingonberry", "Lingonberry", "Lingonberries" },
                new[] { "$item_lingonberries", "$item_lingonberry" },
                10f, cfg => cfg.TrackBerries.Value && cfg.MarkLingonberry.Value));

            // ========================================================
            // HERBS & PLANTS
            // ========================================================
            Register(new ResourceDefinition("Thistle", "Thistle", "Thistle", ResourceCategory.HerbsAndPlants, PinIconType.Dot,
                new[] { "Pickable_Thistle", "Thistle" },
                new[] { "$item_thistle" },
                10f, cfg => cfg.TrackHerbsAndPlants.Value && cfg.MarkThistle.Value));

            Register(new ResourceDefinition("Dandelion", "Dandelion", "Dandelion", ResourceCategory.HerbsAndPlants, PinIconType.Dot,
                new[] { "Pickable_Dandelion", "Dandelion" },
                new[] { "$item_dandelion" },
                10f, cfg => cfg.TrackHerbsAndPlants.Value && cfg.MarkDandelion.Value));

            // Carrot, turnip and onion seeds sit in HerbsAndPlants, so TrackHerbsAndPlants gates
            // them, while the kale and oat seeds below fall under TrackFarmingCrops.
            Register(new ResourceDefinition("CarrotSeeds", "Carrot Seeds", "Carrot Seeds", ResourceCategory.HerbsAndPlants, PinIconType.Dot,
                new[] { "Pickable_SeedCarrot", "CarrotSeeds" },
                new[] { "$item_carrotseeds" },
                10f, cfg => cfg.TrackHerbsAndPlants.Value && cfg.MarkCarrotSeeds.Value));

            Register(new ResourceDefinition("TurnipSeeds", "Turnip Seeds", "Turnip Seeds", ResourceCategory.HerbsAndPlants, PinIconType.Dot,
                new[] { "Pickable_SeedTurnip", "TurnipSeeds" },
                new[] { "$item_turnipseeds" },
                10f, cfg => cfg.TrackHerbsAndPlants.Value && cfg.MarkTurnipSeeds.Value));

            Register(new ResourceDefinition("OnionSeeds", "Onion Seeds", "Onion Seeds", ResourceCategory.HerbsAndPlants, PinIconType.Dot,
                new[] { "Pickable_SeedOnion", "OnionSeeds" },
                new[] { "$item_onionseeds" },
                10f, cfg => cfg.TrackHerbsAndPlants.Value && cfg.MarkOnionSeeds.Value));

            Register(new ResourceDefinition("Fiddlehead", "Fiddlehead", "Fiddlehead", ResourceCategory.HerbsAndPlants, PinIconType.Dot,
                new[] { "Pickable_Fiddlehead", "Fiddlehead" },
                new[] { "$item_fiddlehead" },
                10f, cfg => cfg.TrackHerbsAndPlants.Value && cfg.MarkFiddlehead.Value));

            // ========================================================
            // FARMING CROPS
            // ========================================================
            Register(new ResourceDefinition("Barley", "Barley", "Barley", ResourceCategory.FarmingCrops, PinIconType.Dot,
                new[] { "Pickable_Barley", "Pickable_Barley_Wild", "Barley" },
                new[] { "$item_barley" },
                10f, cfg => cfg.TrackFarmingCrops.Value && cfg.MarkBarley.Value));

            Register(new ResourceDefinition("Flax", "Flax", "Flax", ResourceCategory.FarmingCrops, PinIconType.Dot,
                new[] { "Pickable_Flax", "Pickable_Flax_Wild", "Flax" },
                new[] { "$item_flax" },
                10f, cfg => cfg.TrackFarmingCrops.Value && cfg.MarkFlax.Value));

            Register(new ResourceDefinition("KaleSeeds", "Kale Seeds", "Kale Seeds", ResourceCategory.FarmingCrops, PinIconType.Dot,
                new[] { "Pickable_KaleSeeds", "Pickable_SeedKale", "KaleSeeds" },
                new[] { "$item_kaleseeds", "$item_kale_seeds" },
                10f, cfg => cfg.TrackFarmingCrops.Value && cfg.MarkKaleSeeds.Value));

            Register(new ResourceDefinition("OatSeeds", "Oat Seeds", "Oat Seeds", ResourceCategory.FarmingCrops, PinIconType.Dot,
                new[] { "Pickable_OatSeeds", "Pickable_Oats", "OatSeeds" },
                new[] { "$item_oatseeds", "$item_oat_seeds" },
                10f, cfg => cfg.TrackFarmingCrops.Value && cfg.MarkOatSeeds.Value));

            // Three localization keys are listed, and any of them, or its translation, can
            // identify this entry in ResourcePinMatcher.
            Register(new ResourceDefinition("TimberwoodCone", "Timberwood Cone", "Timberwood Cone", ResourceCategory.FarmingCrops, PinIconType.Dot,
                new[] { "FirConeFrost", "TimberwoodCone" },
                new[] { "$item_firconefrost", "$item_timberwoodcone", "$item_timberwood_cone" },
                15f, cfg => cfg.TrackFarmingCrops.Value && cfg.MarkTimberwoodCone.Value));

            // ========================================================
            // ORES & VEINS
            // ========================================================
            Register(new ResourceDefinition("Copper", "Copper Deposit", "Copper", ResourceCategory.OresAndVeins, PinIconType.Hammer,
                new[] { "rock4_copper", "MineRock_Copper", "copper" },
                new[] { "$piece_deposit_copper" },
                20f, cfg => cfg.TrackOresAndVeins.Value && cfg.MarkCopper.Value));

            // Display name and short name differ for ores: the label "Tin Deposit" matches the
            // 11-char display name, while "Tin" or "[x]Tin" matches the 3-char short name.
            Register(new ResourceDefinition("Tin", "Tin Deposit", "Tin", ResourceCategory.OresAndVeins, PinIconType.Hammer,
                new[] { "mine_rock_tin", "tin" },
                new[] { "$piece_deposit_tin" },
                15f, cfg => cfg.TrackOresAndVeins.Value && cfg.MarkTin.Value));

            Register(new ResourceDefinition("Silver", "Silver Vein", "Silver", ResourceCategory.OresAndVeins, PinIconType.Hammer,
                new[] { "silvervein", "rock3_silver", "silver" },
                new[] { "$piece_deposit_silver" },
                20f, cfg => cfg.TrackOresAndVeins.Value && cfg.MarkSilver.Value));

            // The short name repeats the display name "Muddy Scrap Pile", so unlike the other ores
            // this entry has no shorter label to match.
            Register(new ResourceDefinition("IronMudpile", "Muddy Scrap Pile", "Muddy Scrap Pile", ResourceCategory.OresAndVeins, PinIconType.Hammer,
                new[] { "mudpile", "mudpile2", "iron" },
                new[] { "$piece_mudpile" },
                15f, cfg => cfg.TrackOresAndVeins.Value && cfg.MarkIronMudpile.Value));

            Register(new ResourceDefinition("Obsidian", "Obsidian Deposit", "Obsidian", ResourceCategory.OresAndVeins, PinIconType.Hammer,
                new[] { "MineRock_Obsidian", "rock4_forest_fracturing", "obsidian" },
                new[] { "$piece_deposit_obsidian" },
                15f, cfg => cfg.TrackOresAndVeins.Value && cfg.MarkObsidian.Value));

            Register(new ResourceDefinition("Flametal", "Flametal Ore", "Flametal", ResourceCategory.OresAndVeins, PinIconType.Hammer,
                new[] { "MineRock_Meteorite", "flametal" },
                new[] { "$piece_deposit_flametal" },
                20f, cfg => cfg.TrackOresAndVeins.Value && cfg.MarkFlametal.Value));

            // ========================================================
            // BEEHIVES
            // ========================================================
            Register(new ResourceDefinition("Beehive", "Wild Beehive", "Beehive", ResourceCategory.Beehives, PinIconType.Fireplace,
                new[] { "Beehive" },
                new[] { "$piece_beehive" },
                15f, cfg => cfg.TrackBeehives.Value && cfg.MarkBeehive.Value));

            // ========================================================
            // SPECIAL & STRUCTURES
            // ========================================================
            Register(new ResourceDefinition("Vegvisir", "Vegvisir", "Vegvisir", ResourceCategory.Special, PinIconType.Dot,
                new[] { "Vegvisir" },
                new[] { "$piece_vegvisir" },
                15f, cfg => cfg.TrackSpecial.Value && cfg.MarkVegvisir.Value));

            // Two localization keys are listed, and this entry shares the Fireplace icon with the
            // beehive entry.
            Register(new ResourceDefinition("SurtlingSpawner", "Surtling Spawner", "Surtling Spawner", ResourceCategory.Special, PinIconType.Fireplace,
                new[] { "Spawner_FireHole", "FireFlies_FireHole" },
                new[] { "$piece_surtlingspawner", "$piece_firehole" },
                15f, cfg => cfg.TrackSpecial.Value && cfg.MarkSurtlingSpawner.Value));

            // Registered last among the defaults, so it loses every equal-length tie in
            // ResourcePinMatcher and is the last default that Match checks.
            Register(new ResourceDefinition("AncientRoot", "Ancient Root", "Ancient Root", ResourceCategory.Special, PinIconType.Dot,
                new[] { "ResourceRoot" },
                new[] { "$piece_resourceroot" },
                20f, cfg => cfg.TrackSpecial.Value && cfg.MarkAncientRoot.Value));
        }

        /// <summary>
        /// Appends without checking for duplicates or null, so a repeated entry ranks below the
        /// earlier one in both lookups. Entries added here always follow the defaults, because the
        /// static constructor runs first.
        /// </summary>
        public static void Register(ResourceDefinition def)
        {
            // Calling this while AllDefinitions is being enumerated, as ResourcePinMatcher does,
            // makes the List enumerator throw InvalidOperationException.
            Definitions.Add(def);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so references taken earlier also see later
        /// registrations.
        /// </summary>
        public static IReadOnlyList<ResourceDefinition> AllDefinitions => Definitions;

        /// <summary>
        /// Scans the list in registration order and returns the first definition whose Matches
        /// accepts the three names; null means none did.
        /// </summary>
        public static ResourceDefinition Match(string prefabName, string hoverName, string localizedName)
        {
            foreach (var def in Definitions)
            {
                if (def.Matches(prefabName, hoverName, localizedName))
                {
                    return def;
                }
            }
            return null;
        }

        /// <summary>
        /// Decision order is master switch, then exclusions, then inclusions, then the definition's
        /// own predicate. With TrackOresAndVeins off and "Copper" custom-included, copper is
        /// enabled; if "Copper" is also excluded, the exclusion is checked first and copper is
        /// disabled. The optional names are consulted only when they are non-empty.
        /// </summary>
        public static bool IsEnabled(ResourceDefinition def, GathererConfig config, string prefabName = null, string localizedName = null)
        {
            // Turning the master switch off hides everything, custom includes too; config and def
            // are dereferenced with no null checks.
            if (!config.Enabled.Value) return false;

            // Check master custom excludes first
            if (config.IsCustomExcluded(def.Id) ||
                config.IsCustomExcluded(def.DisplayName) ||
                config.IsCustomExcluded(def.CleanShortName) ||
                (!string.IsNullOrEmpty(prefabName) && config.IsCustomExcluded(prefabName)) ||
                (!string.IsNullOrEmpty(localizedName) && config.IsCustomExcluded(localizedName)))
            {
                // A hit on any one of the five names is enough to exclude.
                return false;
            }

            // Check master custom includes next (forces pin to show even if category is disabled)
            if (config.IsCustomIncluded(def.Id) ||
                config.IsCustomIncluded(def.DisplayName) ||
                config.IsCustomIncluded(def.CleanShortName) ||
                (!string.IsNullOrEmpty(prefabName) && config.IsCustomIncluded(prefabName)) ||
                (!string.IsNullOrEmpty(localizedName) && config.IsCustomIncluded(localizedName)))
            {
                // Returning here skips IsEnabledFunc, so both the category toggle and the item
                // toggle are bypassed.
                return true;
            }

            // For the default entries this is the category toggle AND the item toggle, for example
            // TrackBerries && MarkRaspberry.
            return def.IsEnabledFunc(config);
        }
    }
}
