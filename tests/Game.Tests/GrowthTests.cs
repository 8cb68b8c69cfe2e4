/*
 * Exercises levelling and its rewards: level-up cards, weapons and parts entering slots, synergies
 * replacing maxed weapons, part bonuses on the player's stats, and experience under a gain bonus.
 * The level-up screen is driven by key T and by clicks on cloned cards. The names on offer are
 * read back from the screen text, so the helpers here can take or reroll cards by name until the
 * wanted one shows up.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GrowthTests
{
    /// <summary>
    /// Each offered card appears in the screen text under this path, followed by an index such as
    /// [0].
    /// </summary>
    const string Card = "Canvas/UI_Upgrade/List/Card(Clone)";

    /// <summary>
    /// Reached through Canvas's transform because GameObject.Find skips inactive objects, and the
    /// screen is inactive while closed.
    /// </summary>
    static UI_UpgradeController Upgrade => GameObject.Find("Canvas").transform.Find("UI_Upgrade").GetComponent<UI_UpgradeController>();

    /// <summary>
    /// Takes the rest of the line after each card's Text_ItemName, in card order; the pattern
    /// matches one-digit indices only.
    /// </summary>
    static string[] CardNames(string screen)
        => Regex.Matches(screen, @"Card\(Clone\)\[\d\]/Text_ItemName: (.*)").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>Takes cards (level-ups from T as needed) until the card named name is on offer, then takes it.</summary>
    static void TakeCard(string name)
    {
        // Each pass opens the screen if it is closed; when the name is missing, Math.Max turns the
        // -1 into card 0, which spends a level-up just to get fresh cards.
        for (int i = 0; i < 60; i++)
        {
            if (!Upgrade.gameObject.activeSelf) Play.Do("key T");
            int index = System.Array.IndexOf(CardNames(GameHost.Show()), name);
            Play.Do($"click {Card}[{System.Math.Max(index, 0)}]");
            if (index >= 0) return;
        }
        Assert.Fail(name + " was never offered");
    }

    [Fact]
    public void Level_up_offers_three_cards_applies_the_clicked_one_and_rerolls_while_level_ups_remain()
    {
        Play.ToRun(0);
        string screen = Play.Do("key T", "show");
        // Key T leaves five level-ups to spend, with the game paused at timeScale 0.
        Assert.Equal(5, Upgrade.upgradeCount);
        Assert.Equal(3, CardNames(screen).Length);
        Assert.Equal(0f, Time.timeScale);

        string name = CardNames(screen)[0];
        Play.Do($"click {Card}[0]");
        DataManager data = DataManager.instance;
        // Weapons and parts are joined as objects, so one search by name covers both lists.
        object taken = data.weapons.Cast<object>().Concat(data.parts).First(item => (item as Weapon)?.name == name || (item as Part)?.name == name);
        string list = taken is Weapon ? "Weapons" : "Parts";
        int slot = taken is Weapon ? data.weaponSlots.IndexOf(taken) : data.partSlots.IndexOf((Part)taken);
        Assert.True(slot >= 0);
        screen = GameHost.Show();
        Assert.Contains($"InGame_Items/{list}/Slot{slot}/Frame/Icon: 1", screen);
        Assert.Equal(4, Upgrade.upgradeCount);
        Assert.Equal(3, CardNames(screen).Length);

        // Four more clicks use up the level-ups left; the screen closes, and time is back to 1
        // after a short wait.
        Play.Do($"click {Card}[0]", $"click {Card}[0]", $"click {Card}[0]", $"click {Card}[0]");
        Assert.False(Upgrade.gameObject.activeSelf);
        Play.Do("wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains($"Pause_Items/{list}/Slot{slot}/Frame/Icon", Play.Do("key Escape", "show"));
        Play.NoExceptions();
    }

    [Fact]
    public void A_new_weapon_from_a_card_starts_attacking_and_a_maxed_weapon_with_its_part_offers_its_synergy()
    {
        Play.ToRun(0);
        TakeCard("드론 : 디나시");
        Assert.NotNull(GameObject.Find("VFXs/DroneB"));

        Weapon gun = DataManager.instance.weapons[0];
        gun.cntLevel = gun.maxLevel;
        TakeCard("산데비스탄");
        TakeCard("제미니 핸드캐논");
        // With the gun maxed and its part taken, the synergy card replaces the gun in slot 0, and
        // the slot shows a single level marker.
        Assert.Same(gun.synergy, DataManager.instance.weaponSlots[0]);
        Assert.True(gun.isSynergy);
        string screen = GameHost.Show();
        Assert.Contains("InGame_Items/Weapons/Slot0/Levels/Level0: 1", screen);
        Assert.DoesNotContain("InGame_Items/Weapons/Slot0/Levels/Level1", screen);
        Play.NoExceptions();
    }

    [Fact]
    public void A_weapon_whose_synergy_was_taken_is_not_offered_again_while_slots_are_free()
    {
        Play.ToRun(0);
        DataManager data = DataManager.instance;
        Weapon droneB = data.weapons[9];
        droneB.cntLevel = droneB.maxLevel;
        data.weaponSlots.Add(droneB);
        data.partSlots.Add(data.parts.First(part => part.code == droneB.synergyPartCode));
        Play.Do("key T");
        string[] names = Reroll();
        // Rerolls up to 30 more times until the synergy is among the cards.
        for (int i = 0; i < 30 && !names.Contains(droneB.synergy.name); i++) names = Reroll();
        Play.Do($"click {Card}[{System.Array.IndexOf(names, droneB.synergy.name)}]");
        Assert.Same(droneB.synergy, data.weaponSlots[1]);
        // Once the synergy holds DroneB's place, ten rerolls must never offer DroneB again.
        for (int i = 0; i < 10; i++) Assert.DoesNotContain(droneB.name, Reroll());
        Play.NoExceptions();
    }

    /// <summary>Closes and reopens the level-up screen for new cards, and gives their names.</summary>
    static string[] Reroll()
    {
        Upgrade.gameObject.SetActive(false);
        Upgrade.gameObject.SetActive(true);
        // The short wait lets the reopened screen lay out its new cards before they are read.
        return CardNames(Play.Do("wait 0.02", "show"));
    }

    [Fact]
    public void With_nothing_left_to_offer_the_coin_and_heal_cards_are_shown()
    {
        Play.ToRun(0);
        DataManager data = DataManager.instance;
        Weapon gun = data.weapons[0];
        gun.cntLevel = gun.maxLevel;
        gun.isSynergy = true;
        // With the gun maxed and awakened, four synergies added to the weapon slots and five maxed
        // parts, only the coin and heal cards are left; the coin card adds 100 to inGameCoin.
        data.weaponSlots.AddRange(data.synergies.Skip(3).Take(4));
        foreach (Part part in data.parts.Take(5))
        {
            part.cntLevel = part.maxLevel;
            data.partSlots.Add(part);
        }
        string screen = Play.Do("key T", "show");
        Assert.Equal(new[] { "코인", "체력 회복" }, CardNames(screen));
        Play.Do($"click {Card}[0]");
        Assert.Equal(100, data.inGameCoin);
        Play.NoExceptions();
    }

    [Fact]
    public void Each_part_adds_its_bonus_to_the_players_stats()
    {
        Play.ToRun(0);
        PlayerController player = Play.Player;
        foreach (Part part in DataManager.instance.parts)
        {
            part.cntLevel = 1;
            DataManager.instance.partSlots.Add(part);
            part.onEquipAction();
        }
        // From a 300 base, every part at level 1 gives 360 HP, speed 6 × 1.05, and a cooldown of
        // 0.9 both on the multiplier and on cooldownList[1] of weapons[0].
        Assert.Equal(360f, player.maxHP);
        Assert.Equal(360f, player.cntHP);
        Assert.Equal(6f * 1.05f, player.movementSpeed, 4);
        Assert.Equal(1.1f, player.allWeaponDuration_Multipler, 4);
        Assert.Equal(1.05f, player.allWeaponDamage_Multipler, 4);
        Assert.Equal(0.9f, player.allWeaponCooldown_Multipler, 4);
        Assert.Equal(0.9f, DataManager.instance.weapons[0].cooldownList[1], 4);
        Assert.Equal(1.1f, player.expGainMultipler, 4);
        Assert.Equal(0.1f, player.damageReductionFactor, 4);
        Assert.Equal(0.01f, player.hpRecoveryFactor, 4);
        Assert.Equal(3f, player.itemCollector.collectRadius);
        Assert.Contains("모든 무기 데미지 배율: 1.05 | 모든 무기 쿨타임 배율: 0.9", Play.Do("wait 0.1", "show"));
        Assert.Contains("Text_Status_Value: 300 +60 | +3 | +10 | +5% |  | +5% | +10% | -10% | +3m |  | +10%", Play.Do("key Escape", "show"));
        player.AddExtraStat(PlayerController.ExtraStat.AllWeaponCooldown_Multipler, "test", 0.8f);
        // A further 0.8 cooldown bonus multiplies rather than adds: 0.9 × 0.8 = 0.72.
        Assert.Equal(0.72f, player.allWeaponCooldown_Multipler, 4);
        Play.NoExceptions();
    }

    [Fact]
    public void Reactive_armour_cuts_a_hit_by_its_share()
    {
        Play.ToRun(0);
        Part armour = DataManager.instance.parts[3];
        armour.cntLevel = 1;
        armour.onEquipAction();
        Assert.Equal(300f, Play.Player.cntHP);
        Play.Player.cntHP -= 1f;
        // Equipped at level 1, the armour takes 10% off a hit, so losing 1 HP costs 0.9: 300 - 0.9
        // = 299.1.
        Assert.Equal(299.1f, Play.Player.cntHP, 4);
        Play.NoExceptions();
    }

    [Fact]
    public void The_nano_bot_heals_once_ten_seconds_pass_without_damage()
    {
        Play.ToRun(0);
        // Turning off the spawner keeps enemies from hitting the player during the wait.
        GameObject.Find("EnemySpawnManager").SetActive(false);
        TakeCard("생체나노봇");
        Play.Player.isInvincible = false;
        Play.Player.cntHP -= 50f;
        Play.Do("wait 12");
        // Twelve seconds after the 50-point hit, HP is still 250; two seconds later it is 253, a
        // gain of 3, which is 1% of the 300 maximum.
        Assert.Equal(250f, Play.Player.cntHP);
        Play.Do("wait 2");
        Assert.Equal(253f, Play.Player.cntHP);
        Play.NoExceptions();
    }

    [Fact]
    public void Experience_can_level_up_several_times_at_once_and_its_bonus_counts_only_gains()
    {
        Play.ToRun(0);
        PlayerController player = Play.Player;
        player.cntExp += 20f;
        // Twenty points from level 1 cross two level-ups at once, leaving 2 points toward 18 and
        // two level-ups to spend.
        Assert.Equal((3, 2f, 18f, 2), (player.level, player.cntExp, player.maxExp, Upgrade.upgradeCount));
        Assert.Contains("ExpBar/Text_Level: 3", GameHost.Show());
        Play.Do($"click {Card}[0]", $"click {Card}[0]");

        player.AddExtraStat(PlayerController.ExtraStat.ExpGainMultipler, "test", 0.5f);
        player.cntExp += 2f;
        // At a 1.5 multiplier a gain of 2 counts as 3, so 2 becomes 5, while a value set lower is
        // taken as it stands.
        Assert.Equal(5f, player.cntExp);
        player.cntExp = 1f;
        Assert.Equal(1f, player.cntExp);
        Play.NoExceptions();
    }
}
