/*
 * While the Gatherer menu is open, these prefixes stop the camera capturing the mouse and make
 * both TakeInput methods report false. Returning false skips the game's own methods entirely.
 */
using HarmonyLib;
using UnityEngine;
using ValheimGatherer.UI;

namespace ValheimGatherer.Patches;

[HarmonyPatch(typeof(GameCamera), "UpdateMouseCapture")]
public static class GameCameraMouseCapturePatch
{
    [HarmonyPrefix]
    public static bool Prefix()
    {
        if (GathererInGameUI.IsMenuOpen)
        {
            // Unlocks and shows the cursor through both ZCursor and Unity's Cursor, because mouse
            // capture is skipped this frame.
            ZCursor.LockState = CursorLockMode.None;
            ZCursor.Show();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            return false;
        }
        return true;
    }
}

[HarmonyPatch(typeof(PlayerController), "TakeInput", new System.Type[] { typeof(bool) })]
public static class PlayerControllerTakeInputPatch
{
    [HarmonyPrefix]
    public static bool Prefix(ref bool __result)
    {
        if (GathererInGameUI.IsMenuOpen)
        {
            // The result is set here because skipping the original leaves no return value of its
            // own.
            __result = false;
            return false;
        }
        return true;
    }
}

[HarmonyPatch(typeof(Player), "TakeInput")]
public static class PlayerTakeInputPatch
{
    [HarmonyPrefix]
    public static bool Prefix(ref bool __result)
    {
        if (GathererInGameUI.IsMenuOpen)
        {
            __result = false;
            return false;
        }
        return true;
    }
}
