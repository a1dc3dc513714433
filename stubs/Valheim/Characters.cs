// Stand-in for the game's own assembly (assembly_valheim), which can't be had here: the player,
// its controller and camera, the cursor and the screens that take it. Methods that the plug-in
// patches are not inlined, or the patches would not take effect on .NET.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public float m_health = 100f;

    public bool IsDead() => m_health <= 0f;
}

public class Humanoid : Character { }

public class Player : Humanoid
{
    public static Player m_localPlayer;

    public long m_playerID;
    /// <summary>What the player looks at; the host sets it, as the game's ray cast would.</summary>
    public GameObject m_hovering;
    /// <summary>Every HUD message shown to this player, oldest first.</summary>
    public readonly List<string> m_messages = new List<string>();

    public long GetPlayerID() => m_playerID;

    public GameObject GetHoverObject() => m_hovering;

    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null, bool silent = false)
    {
        m_messages.Add(msg);
        Console.WriteLine($"HUD {type}: {msg}");
    }

    private void Update() => UpdateHover();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateHover() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TakeInput() => !Menu.IsVisible() && !InventoryGui.IsVisible();
}

public class PlayerController : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool TakeInput(bool look) => !Menu.IsVisible() && !InventoryGui.IsVisible();
}

public class GameCamera : MonoBehaviour
{
    private void Update() => UpdateMouseCapture();

    /// <summary>Locks and hides the cursor while the player is in the world with no screen open.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateMouseCapture()
    {
        bool free = Player.m_localPlayer == null || Menu.IsVisible() || InventoryGui.IsVisible() || Minimap.IsOpen();
        ZCursor.LockState = free ? CursorLockMode.None : CursorLockMode.Locked;
        if (free) ZCursor.Show(); else ZCursor.Hide();
    }
}

public static class ZCursor
{
    public static CursorLockMode LockState
    {
        get => Cursor.lockState;
        set => Cursor.lockState = value;
    }

    public static void Show() => Cursor.visible = true;

    public static void Hide() => Cursor.visible = false;
}

public class Menu
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

public class InventoryGui
{
    public static bool m_visible;

    public static bool IsVisible() => m_visible;
}

public class MessageHud
{
    public enum MessageType
    {
        TopLeft = 1,
        Center = 2
    }
}

namespace Splatform
{
    public struct PlatformUserID
    {
        public static readonly PlatformUserID None = new PlatformUserID();
    }
}
