/*
 * Holds a weapon's stats, per-level ability values and the synergy it can switch to, and formats
 * its description for a given level. Damage, duration and cooldowns keep a default and a current
 * copy. The constructor copies the cooldown list element by element, so editing cooldownList
 * leaves defaultCooldownList as given. cntLevel starts at 0 and isSynergy false until set from
 * outside.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Text;

public class Weapon
{
    public int id;
    public string name;
    public string code;
    public string info;
    public Sprite sprite;
    public float defaultDamage;
    public float damage;

    public float defaultDuration;
    public float duration;

    public List<float> defaultCooldownList;
    public List<float> cooldownList;

    public int maxLevel;
    public int cntLevel;
    public List<System.Object> abilityValues;

    public string synergyPartCode;
    public Synergy synergy;
    public bool isSynergy;

    public Action attackAction;
    public Action stopAction;

    public Weapon(int id, string name, string code, string info, Sprite sprite,
    float damage, float duration, List<float> cooldownList, int maxLevel, List<System.Object> abilityValues,
    string synergyPartCode, Synergy synergy) {
        this.id = id;
        this.name = name;
        this.code = code;
        this.info = info;
        this.sprite = sprite;

        this.defaultDamage = damage;
        this.damage = damage;

        this.defaultDuration = duration;
        this.duration = duration;

        this.defaultCooldownList = cooldownList;
        this.cooldownList = new List<float>();
        foreach(var cooldown in defaultCooldownList) {
            this.cooldownList.Add(cooldown);
        }

        this.maxLevel = maxLevel;
        this.abilityValues = abilityValues;

        this.synergyPartCode = synergyPartCode;
        this.synergy = synergy;
    }

    public string GetInfo(int level) {
        StringBuilder stb = new StringBuilder();
        stb.Append(info);

        if (info.Contains("<N")) {
            int startIndex = info.IndexOf("<N");
            int endIndex = info.IndexOf(">", startIndex);

            string word = info.Substring(startIndex, endIndex - startIndex + 1);

            // Unlike Part.GetInfo, every indexed token gets the same abilityValues[level]; the
            // loop runs once per entry in abilityValues, which only limits which token numbers are
            // filled.
            if(word.Contains("0")) {
                if(word.Contains("%")) {
                    for(int i = 0; i < abilityValues.Count; i++) {
                        string _word = $@"<N{i}%>";
                        // The boxed value must be a float, or the cast throws. Rounds: 0.157 → 16.
                        stb.Replace(_word, Mathf.Abs(Mathf.RoundToInt((float)abilityValues[level] * 100)).ToString());
                    }
                }
                else {
                    for(int i = 0; i < abilityValues.Count; i++) {
                        string _word = $@"<N{i}>";
                        // The boxed value must be an int here, or the cast throws.
                        stb.Replace(_word, Mathf.Abs((int)abilityValues[level]).ToString());
                    }
                }
            }
            else {
                if(word.Contains("%")) {
                    // Rounds as well: 0.157 → 16.
                    stb.Replace(word, Mathf.Abs(Mathf.RoundToInt((float)abilityValues[level] * 100)).ToString());
                }
                else {
                    // Chooses the cast from the boxed type, so both float and int entries print. A
                    // float prints unrounded and without sign: 1.5 stays 1.5, and -2 prints 2.
                    string replace = abilityValues[level] is float ? Mathf.Abs((float)abilityValues[level]).ToString() : Mathf.Abs((int)abilityValues[level]).ToString();
                    stb.Replace(word, replace);
                }
            }
        }

        return stb.ToString();
    }
}
