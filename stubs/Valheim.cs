// Stand-in for Valheim's own classes (assembly_valheim.dll): the player, items, drops, status effects and the
// scene's prefabs, with the fields that SyveVio and the example use. Not the game: plain data that the host fills.
using System.Collections.Generic;
using UnityEngine;

public class ZNetScene
{
    /// <summary>
    /// Set from the start here; in Valheim the instance exists only once a ZNetScene has awoken.
    /// </summary>
    public static ZNetScene instance = new ZNetScene();

    public List<GameObject> m_prefabs = new List<GameObject>();
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;

    private readonly Inventory m_inventory = new Inventory();

    public Inventory GetInventory() => m_inventory;
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
}

public class ItemDrop : MonoBehaviour
{
    public static List<ItemDrop> m_instances = new List<ItemDrop>();

    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        /// <summary>
        /// Each ItemData gets a SharedData of its own here, whereas Valheim's item copies share the
        /// prefab's SharedData.
        /// </summary>
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;

        public class SharedData
        {
            public HitData.DamageTypes m_damages;
            public StatusEffect m_equipStatusEffect;
        }
    }
}

public class HitData
{
    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_pierce, m_fire;
    }
}

public class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new List<Drop>();

    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin, m_amountMax;
        public float m_chance;
        public bool m_onePerPlayer, m_levelMultiplier;
    }
}

public class StatusEffect : ScriptableObject
{
    public string m_name, m_tooltip, m_startMessage, m_stopMessage;
    public Sprite m_icon;
    public MessageHud.MessageType m_startMessageType, m_stopMessageType;
    public EffectList m_startEffects = new EffectList();
}

public class MessageHud
{
    public enum MessageType { Center = 2 }
}

public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled, m_attach;
    }
}
