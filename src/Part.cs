/*
 * Describes equippable parts whose abilities each carry one value per level. It builds a part's
 * description by filling numbered placeholders in its info text with the values for a given level.
 * PartAbility links a PlayerController extra stat with its per-level list, and Part.GetInfo
 * indexes that list by level, so the level must be a valid index.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;

public class PartAbility {
    public PlayerController.ExtraStat extraStat;
    public List<float> abilityValues;

    public PartAbility(PlayerController.ExtraStat extraStat, List<float> abilityValues) {
        this.extraStat = extraStat;
        this.abilityValues = abilityValues;
    }
}

public class Part
{
    public int id;
    public string name;
    public string code;
    public string info;
    public Sprite sprite;
    public int maxLevel;
    /// <summary>
    /// Not set by the constructor, so it starts at 0, and onEquipAction stays null until assigned.
    /// </summary>
    public int cntLevel;

    public List<PartAbility> abilities;

    public Action onEquipAction;

    public Part(int id, string name, string code, string info, Sprite sprite, 
    int maxLevel, List<PartAbility> abilities) {
        this.id = id;
        this.name = name;
        this.code = code;
        this.info = info;
        this.sprite = sprite;
        this.maxLevel = maxLevel;
        this.abilities = abilities;
    }

    public string GetInfo(int level) {
        StringBuilder stb = new StringBuilder();
        stb.Append(info);

        // Only the first token found decides the mode, and info must close it with a later '>'. If
        // that token holds a 0, every indexed token of the same style is filled; otherwise only
        // that token is filled, from the first ability.
        if (info.Contains("<N")) {
            int startIndex = info.IndexOf("<N");
            int endIndex = info.IndexOf(">", startIndex);

            string word = info.Substring(startIndex, endIndex - startIndex + 1);

            if(word.Contains("0")) {
                if(word.Contains("%")) {
                    for(int i = 0; i < abilities.Count; i++) {
                        string _word = $@"<N{i}%>";

                        if(id == 4 && i == 1) {
                            // For id 4, the second ability is shown as its complement: a value of
                            // 0.3 prints 70 instead of 30.
                            stb.Replace(_word, (100 - Mathf.Abs(Mathf.RoundToInt(abilities[i].abilityValues[level] * 100))).ToString());
                        }
                        else {
                            stb.Replace(_word, Mathf.Abs(Mathf.RoundToInt(abilities[i].abilityValues[level] * 100)).ToString());
                        }
                    }
                }
                else {
                    for(int i = 0; i < abilities.Count; i++) {
                        string _word = $@"<N{i}>";
                        stb.Replace(_word, Mathf.Abs(abilities[i].abilityValues[level]).ToString());
                    }
                }
            }
            else {
                if(word.Contains("%")) {
                    stb.Replace(word, Mathf.Abs(Mathf.RoundToInt(abilities[0].abilityValues[level] * 100)).ToString());
                }
                else {
                    stb.Replace(word, Mathf.Abs(abilities[0].abilityValues[level]).ToString());
                }
            }
        }

        return stb.ToString();
    }
}
