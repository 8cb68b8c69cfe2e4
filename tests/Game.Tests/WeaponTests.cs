using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests
{
    static int Kills => GameObject.Find("Canvas/UI_InGame").GetComponent<UI_InGameController>().killCount;

    /// <summary>
    /// A run as BatGuy with no waves, no enemies, the bat stopped and its sound over; the player faces
    /// the nearest enemy.
    /// </summary>
    static void QuietRun()
    {
        Play.ToRun(1, seed: 7);
        GameObject.Find("EnemySpawnManager").SetActive(false);
        DataManager.instance.weapons[1].stopAction();
        DataManager.instance.autoTargeting = true;
        ClearEnemies();
        Play.Do("wait 1");
    }

    static void ClearEnemies()
    {
        foreach (Transform enemy in Play.Children(Play.Enemies)) UnityEngine.Object.Destroy(enemy.gameObject);
    }

    /// <summary>
    /// Targets of 10 HP that stand still: eight close around the player and eight 5 away, where the
    /// drones fly.
    /// </summary>
    static EnemyController[] PlaceTargets() => Enumerable.Range(0, 16)
        .Select(i => Quaternion.Euler(0, 45 * i + (i < 8 ? 0 : 22), 0) * Vector3.forward * (i < 8 ? 1.4f : 5f))
        .Select(offset => Play.Spawn(Prefabs.TutorialTurret, offset)).ToArray();

    /// <summary>
    /// The weapon (at level 1) or the synergy with that code: its attack and stop actions, as
    /// DataManager binds them.
    /// </summary>
    static (Action attack, Action stop) Item(string code)
    {
        Weapon weapon = DataManager.instance.weapons.FirstOrDefault(w => w.code == code);
        if (weapon != null) weapon.cntLevel = 1;
        Synergy synergy = DataManager.instance.synergies.FirstOrDefault(s => s.code == code);
        return weapon != null ? (weapon.attackAction, weapon.stopAction) : (synergy.attackAction, synergy.stopAction);
    }

    static bool Playing(string sound) => Enumerable.Range(0, 8)
        .Select(i => GameObject.Find($"DontDestroyObjects/AudioManager/GameSFX{i}").GetComponent<AudioSource>())
        .Any(source => source.isPlaying && source.clip.name == sound);

    [Theory]
    [InlineData("gun", "Shooting")]
    [InlineData("bat", "BatSwing")]
    [InlineData("laser", "LaserBeam")]
    [InlineData("slowPlasma", "ForceField")]
    [InlineData("energySphere", "EnergyBall")]
    [InlineData("laserBeam", "LaserBeam")]
    [InlineData("earthquaker", "Earthquake")]
    [InlineData("gravityCannon", null)]
    [InlineData("droneA", "Shooting")]
    [InlineData("droneB", null)]
    [InlineData("gemini", "Shooting")]
    [InlineData("ironSlugger", "BatSwing")]
    [InlineData("arachne", "LaserBeam")]
    [InlineData("absoluteRealm", "ForceField")]
    [InlineData("highEnergyLump", "EnergyBall")]
    [InlineData("spectrometer", "LaserBeam")]
    [InlineData("rumble", "Earthquake")]
    [InlineData("miniBlackHole", null)]
    [InlineData("droneX", null)]
    [InlineData("droneY", null)]
    public void Each_weapon_and_synergy_kills_with_its_sound_and_after_stop_hurts_nobody_and_leaves_nothing(string code, string sound)
    {
        QuietRun();
        var (attack, stop) = Item(code);
        PlaceTargets();

        attack();
        Play.Do("wait 0.1");
        if (sound != null) Assert.True(Playing(sound), $"{code} plays {sound}");
        Play.Do("wait 4");
        Assert.True(Kills > 0, $"{code} kills");

        stop();
        Play.Do("wait 0.1");
        Assert.Equal(0, GameObject.Find("VFXs").transform.childCount);
        ClearEnemies();
        EnemyController[] fresh = PlaceTargets();
        Play.Do("wait 2");
        Assert.All(fresh, target => Assert.Equal(10f, target.hp));
        Play.NoExceptions();
    }

    [Fact]
    public void Each_drone_starts_its_orbit_on_the_players_right_and_moves_on_from_there()
    {
        QuietRun();
        foreach (string code in new[] { "droneA", "droneB", "droneX", "droneY" }) Item(code).attack();
        Play.Do("wait 0.02");
        foreach (string name in new[] { "DroneA", "DroneB", "DroneX", "DroneY" })
        {
            Vector3 offset = GameObject.Find("VFXs/" + name).transform.GetChild(0).position - Play.Player.transform.position;
            Assert.True(MathF.Abs(MathF.Atan2(offset.z, offset.x)) < 0.1f, name);
        }
        Play.NoExceptions();
    }

    [Fact]
    public void A_laser_hurts_each_enemy_on_its_path_once_and_a_quake_reaches_its_last_ring()
    {
        QuietRun();
        EnemyController near = Target(2f);
        Target(3.5f);
        Play.Do("wait 0.5");
        var laser = Item("laser");
        laser.attack();
        Play.Do("wait 1");
        // One hit from each hand's laser, though the far enemy is hit within reach of the near one.
        Assert.Equal(1000f - 2 * DataManager.instance.weapons[2].damage, near.hp);

        laser.stop();
        ClearEnemies();
        // Rings of radius 1, 1.5, 2 and 2.5 laid edge to edge put the last one 10.5 ahead.
        EnemyController far = Target(10.5f);
        Item("earthquaker").attack();
        Play.Do("wait 0.5");
        Assert.Equal(1000f - DataManager.instance.weapons[6].damage, far.hp);
        Play.NoExceptions();
    }

    /// <summary>A still enemy of 1000 HP at distance ahead of the player.</summary>
    static EnemyController Target(float distance)
    {
        EnemyController target = Play.Spawn(Prefabs.Turret, Vector3.forward * distance);
        target.hp = 1000f;
        return target;
    }

    [Fact]
    public void A_damage_bonus_doubles_the_next_swing_of_the_running_bat()
    {
        QuietRun();
        EnemyController target = Target(1.5f);

        DataManager.instance.weapons[1].attackAction();
        Play.Do("wait 0.5");
        Assert.Equal(990f, target.hp);

        Play.Player.AddExtraStat(PlayerController.ExtraStat.AllWeaponDamage_Multipler, "test", 1f);
        Play.Do("wait 1");
        Assert.Equal(970f, target.hp);
        Play.NoExceptions();
    }
}
