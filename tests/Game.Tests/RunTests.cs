/*
 * Drives whole game runs through the Play helpers and checks both the game objects and the screen
 * text that Play.Do returns when its commands end with "show". Most tests begin with QuietRun,
 * which removes waves, weapon fire and leftover objects. That lets each test place its own enemies
 * and items and predict HP, speed and item counts exactly. Game time moves only through "wait"
 * commands or the developer time slider, so every timing check is in game seconds. Each test ends
 * by calling Play.NoExceptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests
{
    /// <summary>A run with no waves and no weapon, so that a test places its own enemies.</summary>
    static void QuietRun(int character = 0)
    {
        Play.ToRun(character);
        // Spawning is switched off before the cleanup, so no new enemy appears between the cleanup
        // and the test's own spawns.
        GameObject.Find("EnemySpawnManager").SetActive(false);
        Play.Player.cntCharacter.defaultWeapon.stopAction();
        // Object.Destroy takes effect only at the end of a frame, which is why the short wait
        // follows before any test counts children.
        foreach (Transform spawned in Play.Children(Play.Enemies).Concat(Play.Children(GameObject.Find("DropItems").transform)))
            Object.Destroy(spawned.gameObject);
        Play.Do("wait 0.1");
    }

    [Fact]
    public void A_run_starts_with_the_chosen_character_on_the_ground_its_weapon_music_and_HUD()
    {
        Play.ToMainMenu();
        // The map is set on DataManager before the start button is clicked. The checks below
        // confirm that ST_1's ground loaded and the tutorial map did not.
        DataManager.instance.seletedMap = MapController.MapName.ST_1;
        string screen = Play.Do("click Canvas/Button_Start_BatGuy", "wait 3", "show");
        Assert.Contains("scene: InGameScene", screen);
        // The pattern accepts 00:01 or 00:02 after the three-second wait, allowing a second of
        // slack.
        Assert.Matches("Text_PlayTime: 00:0[12]", screen);
        Assert.Contains("Text_KillCount: 0", screen);
        Assert.Contains("InGame_Items/Weapons/Slot0/Frame/Icon: 1", screen);
        Assert.Contains("InGame_Items/Weapons/Slot0/Levels/Level0: 1", screen);
        Assert.Contains("최대 HP: 200 | 현재 HP: 200 | 이동속도: 5", screen);
        Assert.Equal("BatGuy", Play.Player.cntCharacter.name);
        Assert.True(Vector3.Distance(new Vector3(50f, 0f, 50f), Play.Player.transform.position) < 0.01f);
        Assert.NotNull(GameObject.Find("MapController/ST_1/Ground"));
        Assert.Null(GameObject.Find("MapController/ST_Tutorial"));
        AudioSource bgm = GameObject.Find("DontDestroyObjects/AudioManager/BGM").GetComponent<AudioSource>();
        Assert.True(bgm.isPlaying && bgm.clip.name == "Fight_Theme");
        Assert.Equal("CharSkill_Yi-Hyun", GameObject.Find("Canvas/UI_InGame/Skill/Icon").GetComponent<Image>().sprite.name);

        GameObject.Find("EnemySpawnManager").SetActive(false);
        // The tank stands 1.5 units ahead with zero speed, so any HP it loses within 1.1 s must
        // come from the starting weapon firing on its own.
        EnemyController tank = Play.Spawn(Prefabs.Tank, Play.Player.transform.forward * 1.5f);
        tank.movementSpeed = 0;
        Play.Do("wait 1.1");
        Assert.True(tank.hp < tank.hpValue);
        Play.NoExceptions();
    }

    [Fact]
    public void Moving_and_aiming_turn_the_player_and_the_camera_and_HP_bar_follow()
    {
        QuietRun();
        Vector3 start = Play.Player.transform.position;
        Play.Do("hold D 2");
        // Holding D for 2 s must carry the player about 10 units along +x, roughly 5 units a
        // second. The range 9 to 12.5 absorbs frame timing, and z must stay within half a unit.
        Assert.InRange(Play.Player.transform.position.x - start.x, 9f, 12.5f);
        Assert.InRange(Play.Player.transform.position.z - start.z, -0.5f, 0.5f);
        Camera camera = Camera.main;
        // The camera tracks the player's x to three decimal places, and the HP frame's centre
        // matches the player's screen x to one.
        Assert.Equal(Play.Player.transform.position.x, camera.transform.position.x, 3);
        Vector3 onScreen = camera.WorldToScreenPoint(Play.Player.transform.position);
        RectTransform frame = (RectTransform)GameObject.Find("Canvas/UI_World/Player_HP_Frame").transform;
        Assert.Equal(onScreen.x, frame.ScreenCenter().x, 1);

        Vector3 right = camera.WorldToScreenPoint(Play.Player.transform.position + new Vector3(10, 1, 0));
        // Aiming at a point 10 units to the player's right must turn forward toward +x within half
        // a second; a dot product above 0.99 means under about 8 degrees off.
        Play.Do($"mouse {right.x} {right.y}", "wait 0.5");
        Assert.True(Vector3.Dot(Play.Player.transform.forward, Vector3.right) > 0.99f);

        // With auto targeting on, a turret placed behind at z = -8 overrides the mouse aim and
        // turns the player to face -z.
        DataManager.instance.autoTargeting = true;
        Play.Spawn(Prefabs.Turret, new Vector3(0, 0, -8));
        Play.Do("wait 0.5");
        Assert.True(Vector3.Dot(Play.Player.transform.forward, Vector3.back) > 0.99f);
        Play.NoExceptions();
    }

    [Fact]
    public void Waves_follow_the_clock_enemies_chase_and_hurt_and_a_kill_drops_an_item()
    {
        Play.ToRun(0, firstGame: true);
        Play.Do("wait 3");
        Assert.Contains(Play.Children(Play.Enemies), e => e.name == "Turret_Tutorial(Clone)");
        // Slow frames at the ground's edge, where half the spawn ring has no ground: spawns still land.
        Play.Player.cntCharacter.defaultWeapon.stopAction();
        foreach (Transform enemy in Play.Children(Play.Enemies)) Object.Destroy(enemy.gameObject);
        Play.Player.transform.position = new Vector3(150f, 0f, 0f);
        Engine.Run(20f, 0.2f);
        // Of the spawns during those 20 seconds, at least 15 must be present; the message reports
        // the actual count on failure.
        Assert.True(Play.Enemies.childCount >= 15, $"{Play.Enemies.childCount} of 20 spawns");

        Play.ToRun(0);
        Play.Player.cntCharacter.defaultWeapon.stopAction();
        // The slider sets play time in seconds, as the last test shows with 250 becoming 04:10. At
        // 120 s turrets and drones exist but no tank yet; at 300 s a tank has appeared.
        Play.Do("wait 2", "set Canvas/DevelopPanel/Slider_Develop_TimeScale 120", "wait 1");
        Assert.Contains(Play.Children(Play.Enemies), e => e.name == "Turret(Clone)");
        Assert.Contains(Play.Children(Play.Enemies), e => e.name == "Drone(Clone)");
        Assert.DoesNotContain(Play.Children(Play.Enemies), e => e.name == "Tank(Clone)");
        Play.Do("set Canvas/DevelopPanel/Slider_Develop_TimeScale 300", "wait 0.5");
        Transform tank = Play.Children(Play.Enemies).First(e => e.name == "Tank(Clone)");
        float distance = Vector3.Distance(tank.position, Play.Player.transform.position);
        Play.Do("wait 1");
        // Over one more second the tank must close at least 2 units on the player, which shows it
        // chases.
        Assert.True(Vector3.Distance(tank.position, Play.Player.transform.position) < distance - 2f);

        QuietRun();
        float hp = Play.Player.cntHP;
        EnemyController turret = Play.Spawn(Prefabs.Turret, new Vector3(0.5f, 0, 0));
        Play.Do("wait 0.05");
        // At 0.5 units the turret touches the player at once and costs exactly its
        // collisionDamage. After another second the total loss must lie between 5 and 14 points.
        Assert.Equal(hp - turret.collisionDamage, Play.Player.cntHP);
        Play.Do("wait 1");
        Assert.InRange(Play.Player.cntHP, hp - 14, hp - 5);

        UI_InGameController hud = GameObject.Find("Canvas/UI_InGame").GetComponent<UI_InGameController>();
        int kills = hud.killCount;
        turret = Play.Spawn(Prefabs.Turret, new Vector3(0, 0, 15));
        // With a single drop prefab and hp set to 0, the kill drops exactly one item and raises
        // the kill count by one. Within 2 s the dead turret is destroyed, so Unity's null check on
        // it is false.
        turret.dropItemPrefabs = new System.Collections.Generic.List<GameObject> { Prefabs.DropItems[0] };
        turret.hp = 0;
        Play.Do("wait 0.1");
        Assert.Equal(1, GameObject.Find("DropItems").transform.childCount);
        Assert.Contains($"Text_KillCount: {kills + 1}", GameHost.Show());
        Play.Do("wait 2");
        Assert.False(turret);
        Play.NoExceptions();
    }

    [Fact]
    public void An_enemy_fades_in_flashes_when_hurt_and_keeps_the_stronger_slow_and_one_damage_over_time()
    {
        QuietRun();
        EnemyController tank = Play.Spawn(Prefabs.Tank, new Vector3(0, 0, 15));
        Material body = tank.transform.Find("Body").GetComponent<Renderer>().material;
        Play.Do("wait 0.5");
        // Half a second after spawning, _AlphaThreshold lies between 0.4 and 0.6, partway through
        // the fade-in.
        Assert.InRange(body.GetFloat("_AlphaThreshold"), 0.4f, 0.6f);
        tank.hp -= 1f;
        // Lowering hp sets _GotDamage to 1 in the same frame, and it is back to 0 within 0.15 s.
        Assert.Equal(1f, body.GetFloat("_GotDamage"));
        Play.Do("wait 0.15");
        Assert.Equal(0f, body.GetFloat("_GotDamage"));

        tank.AddMovementSpeedEffect(0.5f, 1f);
        tank.AddMovementSpeedEffect(0.8f, 5f);
        tank.AddDamageOverTimeEffect(2f, 3f);
        tank.AddDamageOverTimeEffect(5f, 3f);
        // Of the 0.5 and 0.8 slows the stronger 0.5 applies, and a later 0.25 replaces it. After
        // 1.1 s the speed is back to default even though the 0.8 slow was given 5 s. So a weaker
        // slow added under a stronger one is not kept.
        Assert.Equal(tank.defaultMovementSpeed * 0.5f, tank.movementSpeed);
        tank.AddMovementSpeedEffect(0.25f, 1f);
        Assert.Equal(tank.defaultMovementSpeed * 0.25f, tank.movementSpeed);
        Play.Do("wait 1.1");
        Assert.Equal(tank.defaultMovementSpeed, tank.movementSpeed);
        Play.Do("wait 2");
        // The expected loss of 7 includes the 1 point taken by hand above. The two
        // damage-over-time calls together must therefore deal exactly 6 over their 3 seconds.
        Assert.Equal(tank.hpValue - 7f, tank.hp);
        Play.NoExceptions();
    }

    [Fact]
    public void Pick_ups_give_experience_health_coins_and_a_magnet()
    {
        QuietRun();
        PlayerController player = Play.Player;
        // Drops go under DropItems, the container QuietRun clears, placed near the player so the
        // collector takes them within each wait.
        GameObject DropAt(int item, Vector3 offset)
            => Object.Instantiate(Prefabs.DropItems[item], player.transform.position + offset, Quaternion.identity, GameObject.Find("DropItems").transform);

        DropAt(0, new Vector3(0, 0.25f, 3f));
        Play.Do("wait 0.3");
        Assert.Equal(3f, player.cntExp);

        player.cntHP -= 100;
        DropAt(4, new Vector3(0.5f, 0.25f, 0));
        Play.Do("wait 0.3");
        Assert.Equal(290f, player.cntHP);

        int coin = DataManager.instance.coin;
        DropAt(5, new Vector3(-0.5f, 0.25f, 0));
        Play.Do("wait 0.3");
        // One coin pickup adds 50 both to inGameCoin and to DataManager's coin total.
        Assert.Equal(50, DataManager.instance.inGameCoin);
        Assert.Equal(coin + 50, DataManager.instance.coin);

        GameObject far = DropAt(4, new Vector3(0, 0.25f, 20f));
        DropAt(6, new Vector3(0, 0.25f, -0.5f));
        Play.Do("wait 1");
        // The magnet widens collectRadius to 500, which pulls in the health item placed 20 units
        // away.
        Assert.Equal(500f, player.itemCollector.collectRadius);
        Assert.False(far);
        // Measured from this second magnet, the radius is still 500 after 2.5 s and back to
        // default after 3.1 s. The effect therefore runs about three seconds from the latest
        // magnet.
        DropAt(6, new Vector3(0, 0.25f, -0.5f));
        Play.Do("wait 2.5");
        Assert.Equal(500f, player.itemCollector.collectRadius);
        Play.Do("wait 0.6");
        Assert.Equal(player.itemCollector.defaultCollectRadius, player.itemCollector.collectRadius);
        Play.NoExceptions();
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void Space_runs_the_characters_skill_for_its_duration_then_the_cooldown_drains_before_it_can_run_again(int character)
    {
        QuietRun(character);
        PlayerController player = Play.Player;
        Skill skill = player.cntCharacter.skill;
        Weapon weapon = player.cntCharacter.defaultWeapon;
        EnemyController tank = Play.Spawn(Prefabs.Tank, new Vector3(0, 0, 6));
        // The tank barely moves, so character 2's skill shows in its speed: 0.01 becomes 0.0025, a
        // quarter.
        tank.movementSpeed = tank.defaultMovementSpeed = 0.01f;
        Play.Do("key Space", "wait 1");
        Assert.False(skill.canUseSkill);
        // One second in, each character shows its own effect. Character 0 is invincible at speed
        // 15, character 1's weapon cooldowns all read 0.5, and character 2 binds and damages the
        // tank.
        if (character == 0) Assert.True(player.isInvincible && player.movementSpeed == 15f);
        if (character == 1) Assert.All(weapon.cooldownList, cooldown => Assert.Equal(0.5f, cooldown));
        if (character == 2) Assert.True(tank.isBinded && tank.movementSpeed == 0.0025f && tank.hp < tank.hpValue);

        Play.Do($"wait {skill.duration}");
        if (character == 0) Assert.True(!player.isInvincible && player.movementSpeed == 6f);
        if (character == 1) Assert.Equal(1f, weapon.cooldownList[1]);
        if (character == 2) Assert.False(tank.isBinded);
        // Right after the duration the cooldown shows 0.99, and after 89 more seconds about half.
        // Within 91 more it reads 0 and the skill is usable again, so the drain takes roughly 180
        // seconds.
        Assert.Matches(@"Skill/Cooldown: 0\.99", GameHost.Show());
        Assert.Matches(@"Skill/Cooldown: 0\.(4|5)", Play.Do("wait 89", "show"));
        Play.Do("wait 91");
        Assert.True(skill.canUseSkill);
        Assert.Contains("Skill/Cooldown: 0\n", GameHost.Show());
        Play.Do("key Space");
        Assert.False(skill.canUseSkill);
        Play.NoExceptions();
    }

    [Fact]
    public void The_developer_panel_shows_the_stats_and_its_time_slider_sets_the_clock()
    {
        Play.ToRun(1);
        string screen = Play.Do("set Canvas/DevelopPanel/Slider_Develop_TimeScale 250", "wait 0.05", "show");
        // 250 seconds shows as 04:10, that is 4 minutes 10 seconds, and the slider label repeats
        // the value.
        Assert.Contains("Text_PlayTime: 04:10", screen);
        Assert.Contains("Slider_Develop_TimeScale/Text (TMP): 시간 설정(초): 250초", screen);
        Assert.Contains("Text_DevelopPanel: 최대 HP: 200 | 현재 HP: 200 | 이동속도: 5 |", screen);
        // Pressing T changes the stats line to level 6, with 36 maximum and 10 current experience.
        Assert.Contains("현재 레벨: 6 | 최대 EXP: 36 | 현재 EXP: 10 |", Play.Do("key T", "show"));
        Play.NoExceptions();
    }
}
