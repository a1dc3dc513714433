/*
 * Names the resource groups; Custom has no category toggle in GathererConfig.
 */
namespace ValheimGatherer.Configuration
{
    public enum ResourceCategory
    {
        Mushrooms,
        Berries,
        HerbsAndPlants,
        FarmingCrops,
        OresAndVeins,
        Beehives,
        Special,
        Custom
    }
}
