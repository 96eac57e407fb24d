// Stand-in for the survival game's own types that the plug-in reaches (global namespace, as in
// the game): a plain replacement with the members the plug-in calls, directly or by reflection,
// and the fields the host sets to build a world. It is not the game.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Character : MonoBehaviour
{
}

public class Player : Character
{
    public static Player m_localPlayer;

    /// <summary>
    /// How many items the inventory holds; a full inventory refuses a pickup.
    /// </summary>
    public int m_inventorySize = 32;
    public readonly List<ItemData> m_inventory = new List<ItemData>();
}

public class ItemDrop
{
    public ItemData m_itemData = new ItemData();
}

public class ItemData
{
    public SharedData m_shared = new SharedData();
}

public class SharedData
{
    /// <summary>
    /// A localisation token such as $fish_perch.
    /// </summary>
    public string m_name = "";
}

public class Fish : MonoBehaviour
{
    public float m_staminaUse;
    public float m_escapeStaminaUse;
    public ItemDrop m_itemDrop = new ItemDrop();

    /// <summary>
    /// Puts the fish's item into the player's inventory and removes the fish from the world;
    /// false when the inventory has no room.
    /// </summary>
    public bool Pickup(Player player)
    {
        if (player.m_inventory.Count >= player.m_inventorySize) return false;
        player.m_inventory.Add(m_itemDrop.m_itemData);
        Destroy(gameObject);
        return true;
    }
}

public class FishingFloat : MonoBehaviour
{
    public float m_hookedStaminaPerSec;
    public float m_pullStaminaUse;
    public Character m_owner;
    private Fish m_catch;

    public Character GetOwner()
    {
        return m_owner;
    }

    public Fish GetCatch()
    {
        return m_catch;
    }

    public void SetCatch(Fish fish)
    {
        m_catch = fish;
    }

    /// <summary>
    /// Makes the nearest fish within 6 m of the float its catch, when there is one.
    /// </summary>
    public void Hook()
    {
        Vector3 position = transform.position;
        Fish nearest = FindObjectsByType<Fish>(FindObjectsSortMode.None)
            .Where(f => Vector3.Distance(f.transform.position, position) <= 6f)
            .OrderBy(f => Vector3.Distance(f.transform.position, position))
            .FirstOrDefault();
        if (nearest != null) m_catch = nearest;
    }
}

/// <summary>
/// The world's day and time of day, set by the host.
/// </summary>
public class EnvMan : MonoBehaviour
{
    public static EnvMan instance;
    public float m_dayFraction;
    public int m_day;

    public float GetDayFraction()
    {
        return m_dayFraction;
    }

    public int GetCurrentDay()
    {
        return m_day;
    }
}
