using System.Reflection;
using BepInEx;
using HarmonyLib;
using ValheimGatherer.Configuration;
using ValheimGatherer.Core;
using ValheimGatherer.UI;

namespace ValheimGatherer
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class GathererPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.example.valheim.gatherer";
        public const string PluginName = "Gatherer";
        public const string PluginVersion = "1.3.1";

        private Harmony? _harmony;
        public static GathererConfig ModConfig { get; private set; } = null!;

        private void Awake()
        {
            // Set before Initialize, which receives this same instance.
            ModConfig = new GathererConfig(Config);

            GathererManager.Instance.Initialize(ModConfig, Logger);

            this.gameObject.AddComponent<ProximityScanner>();

            GathererInGameUI.Attach(this.gameObject);

            // Patched under PluginGUID so UnpatchSelf in OnDestroy removes only these patches.
            _harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly(), PluginGUID);

            Logger.LogInfo("Gatherer v1.3.1 loaded successfully.");
        }

        private void OnDestroy()
        {
            ResourcePinPresentation.Reset();

            // Null if Awake stopped before patching.
            _harmony?.UnpatchSelf();
        }
    }
}
