/*
 * Holds one playable character's stats, level-up costs, default weapon, skill and UI sprites. Its
 * level property keeps the default weapon's level in step with the character's until the weapon
 * reaches its maximum. After that, further level changes mark the weapon's synergy instead.
 */
using System.Collections.Generic;
using UnityEngine;


public class Character
{
    public int id;
    public string name;
    public string info;
    public int maxHP;
    public int defensePower;
    public float movementSpeed;
    private int _cntLevel;
    public int maxLevel;
    public List<int> levelUpCostList;
    public Weapon defaultWeapon;
    public Skill skill;

    public int cntLevel { 
        get {
            return _cntLevel;
        }
        set {
            _cntLevel = value;

            // Checks the weapon's current level before copying. With a weapon max of 3, character
            // levels 2 and 3 copy over, while at 4 the weapon stays at 3 and isSynergy turns true;
            // defaultWeapon must not be null.
            if(defaultWeapon.cntLevel < defaultWeapon.maxLevel) {
                defaultWeapon.cntLevel = _cntLevel;
            } else {
                if(!defaultWeapon.isSynergy) {
                    defaultWeapon.isSynergy = true;
                }
            }
        }
    }
    
    // sprite
    public Sprite characterSelection_Button_Illust;
    public Sprite characterSelection_Info_Illust;

    public Sprite manage_Standing_Illust;
    public Sprite manage_Button_Illust;
    public Sprite manage_Weapon_Icon;

    public Sprite screenSettings_Standing_Illust;
    public Sprite screenSettings_Button_Illust;
    public Sprite screenSettings_Background_Illust;

    public Character(int id, string name, string info,
        int maxHP, int defensePower, float movementSpeed,
        int maxLevel, List<int> levelUpCostList,
        Weapon defaultWeapon, Skill skill,
        Sprite characterSelection_Button_Illust, 
        Sprite characterSelection_Info_Illust,
        Sprite manage_Standing_Illust,
        Sprite manage_Button_Illust,
        Sprite manage_Weapon_Icon,
        Sprite screenSettings_Standing_Illust,
        Sprite screenSettings_Button_Illust,
        Sprite screenSettings_Background_Illust
    ) {
        this.id = id;
        this.name = name;
        this.info = info;
        this.maxLevel = maxLevel;
        // The cost list is stored by reference, so later changes the caller makes to it show here
        // too.
        this.levelUpCostList = levelUpCostList;
        this.characterSelection_Button_Illust = characterSelection_Button_Illust;
        this.characterSelection_Info_Illust = characterSelection_Info_Illust;
        this.manage_Standing_Illust = manage_Standing_Illust;
        this.manage_Button_Illust = manage_Button_Illust;
        this.manage_Weapon_Icon = manage_Weapon_Icon;
        this.screenSettings_Standing_Illust = screenSettings_Standing_Illust;
        this.screenSettings_Button_Illust = screenSettings_Button_Illust;
        this.screenSettings_Background_Illust = screenSettings_Background_Illust;
        this.skill = skill;

        this.defaultWeapon = defaultWeapon;

        this.maxHP = maxHP;
        this.defensePower = defensePower;
        this.movementSpeed = movementSpeed;


        // Set last and through the property, after defaultWeapon is assigned, because the setter
        // reads the weapon; this also starts the weapon at level 1.
        this.cntLevel = 1;
    }
}
