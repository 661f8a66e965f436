// The start: does BepInEx's and Valheim's part, then plays one recall.
using System.Reflection;
using Codex.EpicLootRecallTracker;
using EpicLoot.MagicItemEffects;
using UnityEngine;

Assembly.Load("Mods"); // BepInEx loads the hard dependencies first
var plugin = new Plugin();
// Awake, Update and OnDestroy are private instance methods, so they are found and called by
// reflection.
void Call(string name) => typeof(Plugin).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);
Call("Awake");
var player = Player.m_localPlayer = new Player();
ZNetScene.instance = new ZNetScene();
var id = new ZDOID { ID = 1 };
var weapon = new ItemDrop(new ZNetView { m_zdo = new ZDO { m_uid = id } });
weapon.transform.position = new Vector3(30f, 0f, -40f);
ZNetScene.instance.m_instances[id] = weapon.gameObject;
RecallWeapon_Projectile_SpawnOnHit_Patch.IssueItemRecall(weapon, new Projectile(player));
// The weapon flies back, its zone unloads, and the player walks to its last known spot.
for (var frame = 1; frame <= 13; frame++)
{
    Time.time += 0.1f;
    Call("Update");
    // The weapon closes 5 m a frame to X 18, Z -24 at frame 4; after the unload the player walks 4
    // m a frame toward that spot.
    if (frame < 5) weapon.transform.position = new Vector3(30f - 3f * frame, 0f, -40f + 4f * frame);
    else if (frame == 5) ZNetScene.instance.m_instances.Clear(); // its zone unloads
    else player.transform.position = new Vector3(2.4f * (frame - 5), 0f, -3.2f * (frame - 5));
}
Call("OnDestroy"); // the game closes
