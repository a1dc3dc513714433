// Stand-in for the game's own assembly (assembly_valheim): the minimap with its pins and their
// markers, the map table that shares saved pins, items and the localization.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Splatform;
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
    /// <summary>Icon4 is 6, as the plug-in's icon numbers expect.</summary>
    public enum PinType
    {
        Icon0 = 0,
        Icon1 = 1,
        Icon2 = 2,
        Icon3 = 3,
        Icon4 = 6
    }

    public class PinData
    {
        public string m_name;
        public PinType m_type;
        public Vector3 m_pos;
        public bool m_save;
        public long m_ownerID;
        public RectTransform m_uiElement;
        public Image m_iconElement;
        public PinNameData m_NamePinData;
    }

    public class PinNameData
    {
        public GameObject PinNameGameObject;
    }

    public static Minimap instance;

    /// <summary>True while the large map is open.</summary>
    public bool m_largeOpen;
    private readonly List<PinData> m_pins = new List<PinData>();
    private readonly Dictionary<PinType, Sprite> m_icons = new Dictionary<PinType, Sprite>();

    public static bool IsOpen() => instance != null && instance.m_largeOpen;

    private void Awake() => instance = this;

    private void Update() => UpdatePins();

    public PinData AddPin(Vector3 pos, PinType type, string name, bool save, bool isChecked, long ownerID, PlatformUserID author)
    {
        var pin = new PinData { m_name = name, m_type = type, m_pos = pos, m_save = save, m_ownerID = ownerID };
        m_pins.Add(pin);
        return pin;
    }

    /// <summary>Gives each new pin its marker, its icon image with the sprite of its type, and its name label.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePins()
    {
        foreach (var pin in m_pins)
        {
            if (pin.m_uiElement != null) continue;
            if (!m_icons.TryGetValue(pin.m_type, out var sprite))
                m_icons[pin.m_type] = sprite = new Sprite { name = pin.m_type.ToString() };
            pin.m_uiElement = new GameObject("pin").AddComponent<RectTransform>();
            pin.m_iconElement = pin.m_uiElement.gameObject.AddComponent<Image>();
            pin.m_iconElement.sprite = sprite;
            pin.m_NamePinData = new PinNameData { PinNameGameObject = new GameObject(pin.m_name) };
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDestroy() => instance = null;

    internal List<PinData> GetSavedPins() => m_pins.FindAll(p => p.m_save);

    internal bool HavePin(PinData other) => m_pins.Exists(p => SamePin(p, other));

    internal static bool SamePin(PinData a, PinData b) => a.m_name == b.m_name && a.m_pos.Equals(b.m_pos);
}

public class Switch : MonoBehaviour { }

public class MapTable : MonoBehaviour
{
    private readonly List<Minimap.PinData> m_sharedPins = new List<Minimap.PinData>();

    /// <summary>Adds the table's pins that the reader's map lacks.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool OnRead(Switch caller, Humanoid user, ItemDrop.ItemData item, bool showMessage)
    {
        foreach (var pin in m_sharedPins)
        {
            if (!Minimap.instance.HavePin(pin))
                Minimap.instance.AddPin(pin.m_pos, pin.m_type, pin.m_name, true, false, pin.m_ownerID, PlatformUserID.None);
        }
        return true;
    }

    /// <summary>Keeps the writer's saved pins on the table.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool OnWrite(Switch caller, Humanoid user, ItemDrop.ItemData item)
    {
        foreach (var pin in Minimap.instance.GetSavedPins())
        {
            if (!m_sharedPins.Exists(p => Minimap.SamePin(p, pin)))
                m_sharedPins.Add(new Minimap.PinData { m_name = pin.m_name, m_type = pin.m_type, m_pos = pin.m_pos, m_save = true, m_ownerID = pin.m_ownerID });
        }
        return true;
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public Sprite GetIcon() => m_shared.m_icons[0];

        public class SharedData
        {
            public string m_name = "";
            public Sprite[] m_icons = new Sprite[0];
        }
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();

    private void Awake() => instance = this;

    public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}

public class Localization
{
    public static Localization instance;

    private readonly Dictionary<string, string> m_words = new Dictionary<string, string>();

    public void AddWord(string key, string word) => m_words[key] = word;

    /// <summary>Replaces each $key with its word; a key with no word stays as it is.</summary>
    public string Localize(string text) =>
        Regex.Replace(text, @"\$(\w+)", m => m_words.TryGetValue(m.Groups[1].Value, out var word) ? word : m.Value);

    /// <summary>A new language drops the words of the old one.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SetupLanguage(string language)
    {
        m_words.Clear();
        return true;
    }
}
