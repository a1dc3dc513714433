// Stand-in for the game's own assembly (assembly_valheim): the resource nodes that the plug-in
// pins, hits on them, and the pieces that players build. A node's health is not modelled.
using System.Runtime.CompilerServices;
using UnityEngine;

public interface Hoverable
{
    string GetHoverText();
}

public class HitData
{
    public Character m_attacker;

    public Character GetAttacker() => m_attacker;
}

public class Pickable : MonoBehaviour
{
    public GameObject m_itemPrefab;
    public bool m_picked;

    /// <summary>The name key of the item that the pickable drops.</summary>
    public string GetHoverName() => m_itemPrefab?.GetComponent<ItemDrop>()?.m_itemData.m_shared.m_name ?? "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        if (m_picked) return false;
        m_picked = true;
        return true;
    }
}

public class MineRock : MonoBehaviour
{
    public string m_name = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) { }
}

public class MineRock5 : MonoBehaviour
{
    public string m_name = "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) { }
}

public class Destructible : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) { }
}

public class Beehive : MonoBehaviour
{
    public string m_name = "";
}

public class Vegvisir : MonoBehaviour, Hoverable
{
    public string m_name = "";

    public string GetHoverText() => m_name;
}

public class Piece : MonoBehaviour
{
    /// <summary>The id of the player who built the piece, or 0 for the world's own.</summary>
    public long m_creator;

    public bool IsPlacedByPlayer() => m_creator != 0;
}
