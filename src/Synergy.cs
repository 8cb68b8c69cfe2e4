/*
 * Stores a synergy's stats and callbacks. Damage, duration and cooldown are each kept twice, as a
 * default copy and a current copy, so the current value can change while the starting value stays
 * available. Weapon, attackAction and stopAction are not set here and stay null until assigned.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Synergy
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

    public float defaultCooldown;
    public float cooldown;

    public List<System.Object> abilityValues;

    public Weapon weapon;

    public Action attackAction;
    public Action stopAction;

    public Synergy(int id, string name, string code, string info, Sprite sprite,
    float damage, float duration, float cooldown, List<System.Object> abilityValues) {
        this.id = id;
        this.name = name;
        this.code = code;
        this.info = info;
        this.sprite = sprite;

        this.defaultDamage = damage;
        this.damage = damage;

        this.defaultDuration = duration;
        this.duration = duration;

        this.defaultCooldown = cooldown;
        this.cooldown = cooldown;

        this.abilityValues = abilityValues;
    }
}
