/*
 * Shows an on-screen compass that points at a weapon thrown with EpicLoot's recall effect, reusing
 * NoVikingLeftBehind's GraveCompassHud class through reflection. Awake resolves private fields and
 * methods, builds one HUD instance and adds a Harmony prefix to IssueItemRecall. The prefix stores
 * the dropped item's ZDOID and position in static fields. Update then follows that ZDOID every
 * frame and refreshes the compass at most every 0.1 seconds. Tracking stops when the item has gone
 * and the player is near its last position, or when the timeout passes.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Reflection;
using UnityEngine;

namespace Codex.EpicLootRecallTracker
{
    [BepInPlugin("codex.epiclootrecalltracker", "Epic Loot Recall Compass", "2.0.0")]
    [BepInDependency("randyknapp.mods.epicloot", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("Nosferatu.NoVikingLeftBehind", BepInDependency.DependencyFlags.HardDependency)]
    public sealed class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Private ItemDrop.m_nview and Projectile.m_owner fields, which RecallPrefix reads by
        /// reflection.
        /// </summary>
        private static FieldInfo _itemDropNview;
        private static FieldInfo _projectileOwner;
        /// <summary>
        /// RecallPrefix writes these and Update reads them; _lastPosition keeps the compass
        /// pointing at the last seen spot while the item cannot be found.
        /// </summary>
        private static bool _tracking;
        private static ZDOID _trackedId;
        private static Vector3 _lastPosition;
        private static float _lastSeenAt;
        /// <summary>
        /// Earliest Time.time for the next HUD refresh; setting it to 0 forces a refresh on the
        /// next Update.
        /// </summary>
        private static float _nextHudUpdate;
        /// <summary>
        /// The HUD instance and its methods, all invoked by reflection; if setup fails, _compass
        /// stays null and Update does nothing.
        /// </summary>
        private static object _compass;
        private static MethodInfo _showCompass;
        private static MethodInfo _hideCompass;
        private static MethodInfo _setHint;
        private static MethodInfo _setItems;
        private static ConfigEntry<float> _hideDistance;
        private static ConfigEntry<float> _maxTrackingMinutes;

        private void Awake()
        {
            _hideDistance = Config.Bind("General", "HideDistance", 3f, new ConfigDescription("Stop tracking after the recalled item disappears this close to its owner.", new AcceptableValueRange<float>(1f, 10f)));
            _maxTrackingMinutes = Config.Bind("General", "MaxTrackingMinutes", 30f, new ConfigDescription("Safety timeout for a weapon that can no longer be recovered.", new AcceptableValueRange<float>(1f, 180f)));

            _itemDropNview = AccessTools.Field(typeof(ItemDrop), "m_nview");
            _projectileOwner = AccessTools.Field(typeof(Projectile), "m_owner");
            var recall = FindType("EpicLoot.MagicItemEffects.RecallWeapon_Projectile_SpawnOnHit_Patch");
            var hudType = FindType("NoVikingLeftBehind.GraveCompassHud");
            // Any missing piece aborts setup before the HUD or the patch exist, so nothing is
            // tracked.
            if (_itemDropNview == null || _projectileOwner == null || recall == null || hudType == null)
            { Logger.LogError("EpicLoot Recall or NVLB GraveCompass was not found; recall compass was not applied."); return; }
            var issue = AccessTools.Method(recall, "IssueItemRecall", new[] { typeof(ItemDrop), typeof(Projectile) });
            _showCompass = AccessTools.Method(hudType, "Show", new[] { typeof(Player), typeof(Vector3), typeof(float) });
            _hideCompass = AccessTools.Method(hudType, "Hide");
            _setHint = AccessTools.Method(hudType, "SetHint", new[] { typeof(string) });
            _setItems = AccessTools.Method(hudType, "SetItems", new[] { typeof(int) });
            if (issue == null || _showCompass == null || _hideCompass == null || _setHint == null || _setItems == null)
            { Logger.LogError("A required Recall/GraveCompass method was not found; recall compass was not applied."); return; }

            // Passing true allows a non-public constructor to be used.
            _compass = Activator.CreateInstance(hudType, true);
            // SetField skips names that don't exist, so these style values are applied only where
            // the HUD has matching fields.
            SetField(hudType, "Offset", new Vector2(0f, 145f));
            SetField(hudType, "ArrowChar", "^");
            SetField(hudType, "ArrowScale", 1.6f);
            SetField(hudType, "EdgeMode", true);
            SetField(hudType, "EdgeMargin", 60f);
            SetField(hudType, "HintAlpha", 0.85f);
            SetField(hudType, "HintScale", 0.8f);
            _setItems.Invoke(_compass, new object[] { 0 });
            // As a prefix, RecallPrefix runs before IssueItemRecall and sees the item and
            // projectile the recall is issued for.
            new Harmony("codex.epiclootrecalltracker").Patch(issue, prefix: new HarmonyMethod(typeof(Plugin).GetMethod(nameof(RecallPrefix), BindingFlags.NonPublic | BindingFlags.Static)));
            Logger.LogInfo("Recall tracker now uses the NVLB GraveCompass HUD with distance and X/Z coordinates.");
        }

        /// <summary>
        /// Searches every loaded assembly because the types live in other plugins; returns the
        /// first match, or null.
        /// </summary>
        private static Type FindType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName, false);
                if (type != null) return type;
            }
            return null;
        }

        private static void SetField(Type type, string name, object value)
        {
            var field = AccessTools.Field(type, name);
            if (field != null) field.SetValue(_compass, value);
        }

        /// <summary>
        /// Only projectiles owned by the local player start tracking; a new recall replaces any
        /// earlier tracked item and hides the compass until the next Update redraws it.
        /// </summary>
        private static void RecallPrefix(ItemDrop item, Projectile projectile)
        {
            var owner = projectile == null ? null : _projectileOwner.GetValue(projectile) as Player;
            if (owner == null || owner != Player.m_localPlayer || item == null) return;
            var nview = _itemDropNview.GetValue(item) as ZNetView;
            // Without a valid ZDO there is no id for Update to look the item up by later.
            if (nview == null || !nview.IsValid() || nview.GetZDO() == null) return;
            _trackedId = nview.GetZDO().m_uid;
            _lastPosition = item.transform.position;
            _lastSeenAt = Time.time;
            _nextHudUpdate = 0f;
            _tracking = true;
            HideCompass();
        }

        private void Update()
        {
            if (!_tracking || Player.m_localPlayer == null || _compass == null) return;
            var zns = ZNetScene.instance;
            // A null result means the id is not found in the scene, so the stored position is used
            // instead.
            var item = zns == null ? null : zns.FindInstance(_trackedId);
            if (item != null)
            {
                _lastPosition = item.transform.position;
                _lastSeenAt = Time.time;
            }
            else
            {
                var distance = Vector3.Distance(Player.m_localPlayer.transform.position, _lastPosition);
                // The missing item counts as gone once the player is within HideDistance of its
                // last position, or once it has been unseen for MaxTrackingMinutes; the default 30
                // minutes gives 1800 seconds.
                if (distance <= _hideDistance.Value || Time.time - _lastSeenAt >= _maxTrackingMinutes.Value * 60f)
                { StopTracking(); return; }
            }
            // Limits HUD updates to about ten per second.
            if (Time.time < _nextHudUpdate) return;
            _nextHudUpdate = Time.time + 0.1f;
            var distanceNow = Vector3.Distance(Player.m_localPlayer.transform.position, _lastPosition);
            // The suffix marks that the shown coordinates are the last known ones, not live ones.
            var suffix = item == null ? " · LAST KNOWN" : "";
            _setHint.Invoke(_compass, new object[] { $"Recall Weapon · X {_lastPosition.x:0}  Z {_lastPosition.z:0}{suffix}" });
            _showCompass.Invoke(_compass, new object[] { Player.m_localPlayer, _lastPosition, distanceNow });
        }

        private static void HideCompass() { if (_compass != null && _hideCompass != null) _hideCompass.Invoke(_compass, null); }
        private static void StopTracking() { _tracking = false; HideCompass(); }
        /// <summary>
        /// Hides the compass when the plugin object is destroyed.
        /// </summary>
        private void OnDestroy() { StopTracking(); }
    }
}
