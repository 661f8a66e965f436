/*
 * Drives the plug-in through reflection the way the game would. The static constructor sets the
 * local player and the scene before calling Awake. Each test then issues a recall through
 * EpicLoot's method and advances frames by raising Time.time before each Update. The compass is
 * read back from the plug-in's private static _compass field. Since all state is shared, tests end
 * by restoring what they change or begin with OnDestroy to drop earlier tracking.
 */
using System.Reflection;
using Codex.EpicLootRecallTracker;
using EpicLoot.MagicItemEffects;
using NoVikingLeftBehind;
using UnityEngine;
using Xunit;

// The plug-in's state is static: one plug-in, loaded as BepInEx would, serves every test.
public class PluginTests
{
    static readonly Plugin Plugin = new Plugin();

    static PluginTests()
    {
        Assembly.Load("Mods"); // BepInEx loads the hard dependencies first
        Player.m_localPlayer = new Player();
        ZNetScene.instance = new ZNetScene();
        Call("Awake");
    }

    static void Call(string name) => typeof(Plugin).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Plugin, null);
    /// <summary>
    /// Reads the compass the plug-in created in Awake, so assertions see what it would draw.
    /// </summary>
    static GraveCompassHud Hud => (GraveCompassHud)typeof(Plugin).GetField("_compass", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    static void Frame(float seconds = 0.1f) { Time.time += seconds; Call("Update"); }
    static void MovePlayer(float x, float z) => Player.m_localPlayer.transform.position = new Vector3(x, 0f, z);

    // With the player at the origin, a weapon thrown by the owner lands at X 30, Z -40 and EpicLoot recalls it.
    static ItemDrop Recall(Character owner = null, bool withZdo = true)
    {
        MovePlayer(0f, 0f);
        var id = new ZDOID { ID = 1 };
        // Without a ZDO the view's IsValid is false, and the weapon has no id to look up later.
        var weapon = new ItemDrop(new ZNetView { m_zdo = withZdo ? new ZDO { m_uid = id } : null });
        weapon.transform.position = new Vector3(30f, 0f, -40f);
        ZNetScene.instance.m_instances[id] = weapon.gameObject;
        RecallWeapon_Projectile_SpawnOnHit_Patch.IssueItemRecall(weapon, new Projectile(owner ?? Player.m_localPlayer));
        return weapon;
    }

    [Fact]
    public void RecallOfTheLocalPlayersWeaponShowsTheCompass()
    {
        Recall();
        Frame();
        Assert.True(Hud.Shown);
        Assert.Equal("Recall Weapon · X 30  Z -40", Hud.Hint);
        // From the origin to X 30, Z -40 is sqrt(900 + 1600) = 50 m.
        Assert.Equal(50f, Hud.Distance, 3);
        Assert.Equal("^", Hud.ArrowChar);
    }

    [Fact]
    public void CompassFollowsTheWeaponAtMostEveryTenthOfASecond()
    {
        var weapon = Recall();
        Frame();
        weapon.transform.position = new Vector3(6f, 0f, -8f);
        // Only 0.06 s have passed since the last refresh, under a tenth, so the hint keeps the old
        // spot; another 0.05 s makes 0.11 s.
        Frame(0.06f);
        Assert.Equal("Recall Weapon · X 30  Z -40", Hud.Hint);
        Frame(0.05f);
        Assert.Equal("Recall Weapon · X 6  Z -8", Hud.Hint);
    }

    [Fact]
    public void WeaponOfAnotherPlayerOrWithoutZdoIsNotTracked()
    {
        // Clears tracking left by an earlier test, so a hidden compass proves these recalls were
        // ignored.
        Call("OnDestroy");
        Recall(new Player());
        Frame();
        Assert.False(Hud.Shown);
        Recall(withZdo: false);
        Frame();
        Assert.False(Hud.Shown);
    }

    [Fact]
    public void LastKnownSpotIsShownUntilThePlayerIsWithinHideDistance()
    {
        Recall();
        // FindInstance now gives null, as when the weapon's zone unloads, so only its last known
        // spot remains.
        ZNetScene.instance.m_instances.Clear();
        // The player is 4 m from the spot, beyond the 3 m hide distance; at Z -38 it is 2 m,
        // within it.
        MovePlayer(30f, -36f);
        Frame();
        Assert.True(Hud.Shown);
        Assert.Equal("Recall Weapon · X 30  Z -40 · LAST KNOWN", Hud.Hint);
        MovePlayer(30f, -38f);
        Frame();
        Assert.False(Hud.Shown);
    }

    [Fact]
    public void SettingsChangedThroughConfigTakeEffect()
    {
        // Bind with the same section and key returns the entry bound in Awake, so the default here
        // is ignored and setting Value changes the plug-in's own setting.
        var hideDistance = Plugin.Config.Bind("General", "HideDistance", 3f, null);
        var maxTrackingMinutes = Plugin.Config.Bind("General", "MaxTrackingMinutes", 30f, null);
        hideDistance.Value = 5f;
        maxTrackingMinutes.Value = 1f;
        Recall();
        ZNetScene.instance.m_instances.Clear();
        MovePlayer(30f, -36f);
        Frame();
        Assert.False(Hud.Shown);

        Recall();
        ZNetScene.instance.m_instances.Clear();
        // One minute is 60 s: at 59.9 s the spot is still shown, at 60.1 s tracking has expired.
        Frame(59.9f);
        Assert.True(Hud.Shown);
        Frame(0.2f);
        Assert.False(Hud.Shown);
        // Restored because later tests share this config.
        hideDistance.Value = 3f;
        maxTrackingMinutes.Value = 30f;
    }

    [Fact]
    public void UnloadHidesTheCompassAndStopsTracking()
    {
        Recall();
        Frame();
        Call("OnDestroy");
        Assert.False(Hud.Shown);
        Frame();
        Assert.False(Hud.Shown);
    }
}
