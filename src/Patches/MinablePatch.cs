/*
 * Before either kind of mine rock takes damage from the local player, passes it to
 * GathererManager; both patches run the same logic.
 */
using HarmonyLib;
using UnityEngine;
using ValheimGatherer.Core;

namespace ValheimGatherer.Patches;

[HarmonyPatch(typeof(MineRock), "Damage")]
public static class MineRockPatch
{
    [HarmonyPrefix]
    public static void Prefix(MineRock __instance, HitData hit)
    {
        // The prefix returns void, so the original Damage always runs, even when the instance or
        // hit is null.
        if (__instance == null || hit == null) return;

        if (hit.GetAttacker() == Player.m_localPlayer)
        {
            GathererManager.Instance.TryProcessGameObject(__instance.gameObject);
        }
    }
}

[HarmonyPatch(typeof(MineRock5), "Damage")]
public static class MineRock5Patch
{
    [HarmonyPrefix]
    public static void Prefix(MineRock5 __instance, HitData hit)
    {
        if (__instance == null || hit == null) return;

        if (hit.GetAttacker() == Player.m_localPlayer)
        {
            GathererManager.Instance.TryProcessGameObject(__instance.gameObject);
        }
    }
}
