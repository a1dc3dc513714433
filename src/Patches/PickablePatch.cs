/*
 * Before the local player interacts with a pickable, passes it to GathererManager so it is
 * examined before being picked.
 */
using HarmonyLib;
using UnityEngine;
using ValheimGatherer.Core;

namespace ValheimGatherer.Patches;

[HarmonyPatch(typeof(Pickable), "Interact")]
public static class PickablePatch
{
    [HarmonyPrefix]
    public static void Prefix(Pickable __instance, Humanoid character)
    {
        if (__instance == null || character == null) return;

        // Only process if the interacting character is the local player
        if (character != Player.m_localPlayer)
        {
            return;
        }

        GathererManager.Instance.TryProcessGameObject(__instance.gameObject);
    }
}
