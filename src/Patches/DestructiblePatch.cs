/*
 * Before a destructible takes damage from the local player, passes it to GathererManager while it
 * is still intact; other attackers are ignored.
 */
using HarmonyLib;
using UnityEngine;
using ValheimGatherer.Core;

namespace ValheimGatherer.Patches;

[HarmonyPatch(typeof(Destructible), "Damage")]
public static class DestructiblePatch
{
    [HarmonyPrefix]
    public static void Prefix(Destructible __instance, HitData hit)
    {
        if (__instance == null || hit == null) return;

        if (hit.GetAttacker() == Player.m_localPlayer)
        {
            GathererManager.Instance.TryProcessGameObject(__instance.gameObject);
        }
    }
}
