/*
 * Bootstraps the mod: builds the configuration from the plugin's config file, initializes the
 * shared manager with it and the logger, adds a proximity scanner and in-game UI to the plugin
 * object, then applies all Harmony patches in this assembly; on destroy it resets pin presentation
 * and removes those patches.
 */
using BepInEx;
using HarmonyLib;
using System.Reflection;
using ValheimGatherer.Configuration;
using ValheimGatherer.Core;
using ValheimGatherer.UI;

namespace ValheimGatherer
{
    /// <summary>
    /// Main BepInEx entry point for the Gatherer mod.
    /// Thin bootstrapper: delegates all logic to <see cref="GathererManager"/>.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class GathererPlugin : BaseUnityPlugin
    {
        public const string PluginGUID    = "com.ralnoro.valheim.gatherer";
        public const string PluginName    = "Gatherer";
        public const string PluginVersion = "1.3.2";

        private Harmony _harmony;

        public static GathererConfig ModConfig { get; private set; }

        private void Awake()
        {
            // Assigned first, so the manager and components set up below see a non-null config.
            ModConfig = new GathererConfig(Config);

            GathererManager.Instance.Initialize(ModConfig, Logger);

            gameObject.AddComponent<ProximityScanner>();
            GathererInGameUI.Attach(gameObject);

            // Patches go in last, after the manager is initialized; tagging them with the plugin
            // ID lets UnpatchSelf remove just these.
            _harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly(), PluginGUID);

            Logger.LogInfo($"{PluginName} v{PluginVersion} loaded successfully.");
        }

        private void OnDestroy()
        {
            ResourcePinPresentation.Reset();
            // Null-conditional covers Awake failing before patching.
            _harmony?.UnpatchSelf();
        }
    }
}
