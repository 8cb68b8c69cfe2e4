/*
 * Bundles an upgrade choice's id, name, description and sprite with a click callback; the class
 * itself never invokes that callback.
 */
using UnityEngine;
using System;

public class UpgradeItem
{
    public int id;
    public string name;
    public string info;
    public Sprite sprite;

    public Action onClickItemAction;

    public UpgradeItem(int id, string name, string info, Sprite sprite, Action onClickItemAction){
        this.id = id;
        this.name = name;
        this.info = info;
        this.sprite = sprite;
        this.onClickItemAction = onClickItemAction;
    }
}
