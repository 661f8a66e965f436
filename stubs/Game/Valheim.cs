// Stand-in for the Valheim classes that the plug-in uses.
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour { }

public class Player : Character { public static Player m_localPlayer; }

public class Projectile : MonoBehaviour
{
    private readonly Character m_owner;
    public Projectile(Character owner) => m_owner = owner;
}

public class ItemDrop : MonoBehaviour
{
    private readonly ZNetView m_nview;
    public ItemDrop(ZNetView nview) => m_nview = nview;
}

public class ZNetView : MonoBehaviour
{
    public ZDO m_zdo;
    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
}

public class ZDO { public ZDOID m_uid; }

public struct ZDOID { public long ID; }

public class ZNetScene
{
    public static ZNetScene instance;
    // The host adds an object, and removes it when its zone unloads.
    public readonly Dictionary<ZDOID, GameObject> m_instances = new Dictionary<ZDOID, GameObject>();
    public GameObject FindInstance(ZDOID id) => m_instances.TryGetValue(id, out var instance) ? instance : null;
}
