/*
 * After the local player writes to or reads from a cartography table, shows a top-left message
 * when pin sharing and HUD notifications are both on. The postfixes only display text and move no
 * pin data themselves.
 */
using System;
using HarmonyLib;
using UnityEngine;
using ValheimGatherer.Configuration;
using ValheimGatherer.Core;
using ValheimGatherer.UI;

namespace ValheimGatherer.Patches;

[HarmonyPatch(typeof(MapTable), "OnWrite")]
public static class MapTableOnWritePatch
{
    /// <summary>
    /// Invoked after a player logs map data at the Cartography Table.
    /// </summary>
    [HarmonyPostfix]
    public static void Postfix(MapTable __instance, Switch caller, Humanoid user, ItemDrop.ItemData item)
    {
        if (user != Player.m_localPlayer)
        {
            return;
        }

        // Pins carry the save flag only if ShareOnCartographyTable was on when they were added, so
        // the message reflects the current setting, not each pin.
        var config = GathererManager.Instance.Config;
        if (config != null)
        {
            if (config.ShareOnCartographyTable.Value && config.ShowHudNotification.Value)
            {
                Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, "[Gatherer] Map discoveries and resource pins recorded to Cartography Table!");
            }
        }
    }
}

[HarmonyPatch(typeof(MapTable), "OnRead", new Type[] { typeof(Switch), typeof(Humanoid), typeof(ItemDrop.ItemData), typeof(bool) })]
public static class MapTableOnReadPatch
{
    /// <summary>
    /// Invoked after a player reads map data at the Cartography Table.
    /// </summary>
    [HarmonyPostfix]
    public static void Postfix(MapTable __instance, Switch caller, Humanoid user, ItemDrop.ItemData item, bool showMessage)
    {
        // When showMessage is false the read is silent, so no Gatherer message is added either.
        if (user != Player.m_localPlayer || !showMessage)
        {
            return;
        }

        var config = GathererManager.Instance.Config;
        if (config != null)
        {
            if (config.ShareOnCartographyTable.Value && config.ShowHudNotification.Value)
            {
                Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, "[Gatherer] Synchronized map discoveries and resource pins from Cartography Table!");
            }
        }
    }
}
