/*
 * Drives play through Play.Do command strings ("key", "click", "wait", "set", "show") and checks
 * the screen text that "show" returns, covering how a run ends: the pause menu and its exit,
 * death, the first-game tutorial at one minute, the ten-minute boss and what carries into the next
 * run. Each test starts its own run with Play.ToRun and ends with Play.NoExceptions. State is
 * read, and sometimes set, directly through DataManager.instance and Play.Player to reach a case
 * quickly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EndTests
{
    /// <summary>
    /// Finds an audio source by its child name under the persistent AudioManager; an absent name
    /// makes GameObject.Find give null, and the GetComponent call then throws.
    /// </summary>
    static AudioSource Source(string name) => GameObject.Find("DontDestroyObjects/AudioManager/" + name).GetComponent<AudioSource>();

    /// <summary>
    /// Clears invincibility and then zeroes HP, so the death path runs without waiting for an enemy
    /// hit.
    /// </summary>
    static void Die()
    {
        Play.Player.isInvincible = false;
        Play.Player.cntHP = 0f;
    }

    [Fact]
    public void Pause_shows_the_stats_and_stops_the_clock_until_continued_and_settings_set_the_volumes()
    {
        Play.ToRun(0);
        string paused = Play.Do("key Escape", "show");
        Assert.Contains("UI_Pause/Text_Status_Value: 300 +0 | +0 | +0 | +0% |  | +0% | +0% | +0% | +2m |  | +0%", paused);
        Assert.Equal("Synergy0_Gemini", GameObject.Find("Canvas/UI_Pause/Image_DefaultSynergy").GetComponent<UnityEngine.UI.Image>().sprite.name);
        // The whole screen, play time included, must read the same after two seconds, which shows
        // the clock is stopped while paused.
        Assert.Equal(paused, Play.Do("wait 2", "show"));
        Assert.DoesNotContain("UI_Pause", Play.Do("key Escape", "show"));

        string byButton = Play.Do("click Canvas/UI_InGame/Button_Pause", "show");
        Assert.Contains("UI_Pause", byButton);
        // The pause button is hidden while the pause screen is up and is shown again after
        // Continue, which also puts timeScale back to 1.
        Assert.DoesNotContain("Button_Pause", byButton);
        Assert.Contains("Button_Pause", Play.Do("click Canvas/UI_Pause/Button_Continue", "show"));
        Assert.Equal(1f, Time.timeScale);

        Assert.Contains("Popup_Exit", Play.Do("click Canvas/UI_InGame/Button_Pause", "click Canvas/UI_Pause/Button_Exit", "show"));
        string cancelled = Play.Do("click Canvas/UI_Pause/Popup_Exit/Button_Cancel", "show");
        Assert.DoesNotContain("Popup_Exit", cancelled);
        Assert.Contains("UI_Pause", cancelled);

        Play.Do("click Canvas/UI_Pause/Button_Settings", "set Canvas/UI_Settings/Slider_Master 1", "set Canvas/UI_Settings/Slider_BGM 0.2",
            "set Canvas/UI_Settings/Slider_GameSFX 0.4", "set Canvas/UI_Settings/Slider_ButtonSFX 0.6");
        // With Master at 1, each source is expected to sit exactly at its own slider: 0.2, 0.4 and
        // 0.6.
        Assert.Equal(new[] { 0.2f, 0.4f, 0.6f }, new[] { Source("BGM").volume, Source("GameSFX7").volume, Source("ButtonSFX").volume });
        Assert.DoesNotContain("UI_Settings", Play.Do("click Canvas/UI_Settings/Button_Exit", "show"));

        Play.Do("click Canvas/UI_InGame/Button_Pause", "click Canvas/UI_Pause/Button_Exit", "click Canvas/UI_Pause/Popup_Exit/Button_Exit");
        Assert.Contains("scene: MainScene", Play.Do("wait 2", "show"));
        Play.NoExceptions();
    }

    [Fact]
    public void Death_stops_the_weapons_and_returns_to_the_menu_with_the_run_reset_and_the_coins_earned_kept()
    {
        Play.ToRun(1);
        DataManager data = DataManager.instance;
        Part part = data.parts[2];
        part.cntLevel = 2;
        data.partSlots.Add(part);
        for (int i = 0; i < 3; i++) data.dropItems[5].onGetItemAction();
        Die();
        // No Bat effect may exist right after death or a second later, so nothing keeps attacking
        // while the run ends.
        Play.Do("wait 0.1");
        Assert.Null(GameObject.Find("VFXs/Bat"));
        Play.Do("wait 1");
        Assert.Null(GameObject.Find("VFXs/Bat"));

        // The menu gold rises from its starting 10,000 to 10,150, while the run's slots, the
        // part's level and inGameCoin are all reset to empty or 0.
        Assert.Contains("Canvas/Text_Gold: 10,150", Play.Do("wait 1", "show"));
        Assert.Empty(data.weaponSlots);
        Assert.Empty(data.partSlots);
        Assert.Equal(0, part.cntLevel);
        Assert.Equal(0, data.inGameCoin);
        Play.NoExceptions();
    }

    [Fact]
    public void In_the_first_game_a_death_before_one_minute_plays_the_GMs_lesson()
    {
        // Dying ten seconds into the first game shows the lesson, restarts in InGameScene rather
        // than going to the menu, and clears isFirstGame.
        Play.ToRun(1, firstGame: true);
        Play.Do("wait 10");
        Die();
        string screen = Play.Do("wait 1", "show");
        Assert.Contains("Panel_Dialogue/Text_Line: 1분도 버티지 못했군요.", screen);
        Assert.Contains("scene: InGameScene", Play.Do("wait 2", "show"));
        Assert.False(DataManager.instance.isFirstGame);
        Play.NoExceptions();
    }

    [Fact]
    public void In_the_first_game_the_weapons_stop_at_one_minute_and_the_GMs_dialogue_pauses_until_read()
    {
        Play.ToRun(0, firstGame: true);
        string screen = Play.Do("wait 60", "show");
        Assert.Contains("Panel_Dialogue/Text_Speaker: GM", screen);
        Assert.Contains("Panel_Dialogue/Text_Line: 1분을 버텼군요. 훈련은 여기까지입니다.", screen);
        // While the dialogue is open, the play time holds at 01:00 even after two more seconds.
        Assert.Contains("Text_PlayTime: 01:00", Play.Do("wait 2", "show"));

        Assert.Contains("Text_Line: 무기는", Play.Do("key Space", "show"));
        Assert.Contains("Text_Line: 이제 실전입니다.", Play.Do("key Return", "show"));
        Assert.DoesNotContain("Panel_Dialogue", Play.Do("click Canvas/UI_InGame/Text_PlayTime", "show"));
        // The clock runs again: 01:00 plus 2.5 seconds reads 01:02, as the seconds are shown
        // without fractions.
        Assert.Contains("Text_PlayTime: 01:02", Play.Do("wait 2.5", "show"));
        Assert.False(DataManager.instance.isFirstGame);

        EnemyController tank = Play.Spawn(Prefabs.Tank, Play.Player.transform.forward * 3f);
        Play.Do("wait 1");
        // A tank placed three units ahead still has full HP a second later, so the weapons stayed
        // off after the one-minute mark.
        Assert.Equal(tank.hpValue, tank.hp);
        Play.NoExceptions();
    }

    [Fact]
    public void At_ten_minutes_every_enemy_dies_and_the_boss_fights_until_its_death_ends_the_run()
    {
        Play.ToRun(1);
        Transform enemies = Play.Enemies;
        Play.Do("wait 3");
        Transform[] before = Play.Children(enemies);
        int drops = GameObject.Find("DropItems").transform.childCount;
        // Setting the develop time-scale slider to 600 is how the test crosses the ten-minute
        // mark; the boss theme and a full boss gauge follow at once.
        string screen = Play.Do("set Canvas/DevelopPanel/Slider_Develop_TimeScale 600", "wait 0.1", "show");
        Assert.Equal("Boss_Theme", Source("BGM").clip.name);
        Assert.Contains("Canvas/UI_World/Boss_HP_Frame/Gauge: 1", screen);
        EnemyController boss = Play.Children(enemies).Single(e => e.name == "Boss(Clone)").GetComponent<EnemyController>();

        bool walked = false, shockwave = false;
        float highest = 0f, hp = Play.Player.cntHP;
        // Samples the boss once a second for 50 seconds, recording whether it ever walked, its
        // greatest height and whether its shockwave effect ever appeared.
        for (int second = 0; second < 50; second++)
        {
            Play.Do("wait 1");
            walked |= boss.GetComponent<Animator>().GetBool("isWalking");
            highest = Mathf.Max(highest, boss.transform.position.y);
            shockwave |= GameObject.Find("VFX_Boss_Attack1(Clone)") != null;
        }
        // A destroyed Unity object converts to false, so every enemy from before the boss must be
        // gone, and the unchanged drop count shows they left no drops.
        Assert.All(before, enemy => Assert.False(enemy));
        Assert.Equal(drops, GameObject.Find("DropItems").transform.childCount);
        Assert.True(walked && shockwave && highest > 1f);
        Assert.InRange(boss.transform.position.y, -0.1f, 0.1f);
        Assert.True(Play.Player.cntHP < hp);
        Assert.Contains(Play.Children(enemies), e => e.name == "Boss_Drone(Clone)");
        Assert.True(Play.Children(enemies).Count(e => e.name == "Turret(Clone)") >= 30);

        boss.hp = boss.hpValue / 2;
        Assert.Contains("Boss_HP_Frame/Gauge: 0.5", Play.Do("wait 0.05", "show"));
        boss.hp = 0f;
        // After the boss reaches zero HP, the run still shows at 4.5 seconds and the menu has
        // loaded by 6 seconds.
        Assert.Contains("scene: InGameScene", Play.Do("wait 4.5", "show"));
        Assert.Contains("scene: MainScene", Play.Do("wait 1.5", "show"));
        Play.NoExceptions();
    }

    [Fact]
    public void A_character_at_level_six_starts_its_next_run_with_its_weapon_awakened()
    {
        Play.ToRun(0);
        DataManager.instance.characters[0].cntLevel = 6;
        Die();
        Play.Do("wait 2", "click Canvas/Button_Start_Brighid", "wait 2");
        Weapon gun = DataManager.instance.weapons[0];
        // Level six makes weapons[0] start the run at level 5 in its synergy form, and that
        // synergy is the only weapon in the slots.
        Assert.Equal((5, true), (gun.cntLevel, gun.isSynergy));
        Assert.Same(gun.synergy, DataManager.instance.weaponSlots.Single());
        Play.NoExceptions();
    }
}
