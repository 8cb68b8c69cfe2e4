/*
 * Holds a skill's name, description, icon, duration, cooldown and the actions for its start and
 * end. It only stores these and runs no timer itself; canUseSkill starts true and isUsing false.
 */
using System;
using UnityEngine;

public class Skill
{
    public string name;
    public string info;

    public Sprite icon;
    public bool isUsing;
    public bool canUseSkill = true;
    public float duration;
    public float cooldown;

    public Action startAction;
    public Action endAction;

    public Skill(string name, string info, Sprite icon, float duration, float cooldown, Action startAction, Action endAction) {
        this.name = name;
        this.info = info;
        this.icon = icon;
        this.duration = duration;
        this.cooldown = cooldown;
        this.startAction = startAction;
        this.endAction = endAction;
    }
}
