/*
 * After the game updates the local player's hover target, passes that object to GathererManager
 * when the discovery mode includes hovering.
 */
using HarmonyLib;
using UnityEngine;
using ValheimGatherer.Configuration;
using ValheimGatherer.Core;

namespace ValheimGatherer.Patches;

[HarmonyPatch(typeof(Player), "UpdateHover")]
public static class HoverPatch
{
    /// <summary>
    /// The timestamp is shared and set only when something is hovered. After looking at nothing,
    /// the next hover is processed at once; continuous hovering is checked at most every 0.5
    /// seconds.
    /// </summary>
    private static float _lastHoverProcessTime;

    [HarmonyPostfix]
    public static void Postfix(Player __instance)
    {
        if (__instance == null || __instance != Player.m_localPlayer)
        {
            return;
        }

        var config = GathererManager.Instance.Config;
        if (config == null || !config.Enabled.Value)
        {
            return;
        }

        var mode = config.Mode.Value;
        if (mode != DiscoveryMode.InteractAndHover && mode != DiscoveryMode.All)
        {
            return;
        }

        // Rate limit hover checks just in case (once per 0.5 seconds)
        if (Time.time - _lastHoverProcessTime < 0.5f)
        {
            return;
        }

        var hover = __instance.GetHoverObject();
        if (hover != null)
        {
            _lastHoverProcessTime = Time.time;
            GathererManager.Instance.TryProcessGameObject(hover);
        }
    }
}
