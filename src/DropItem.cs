/*
 * Bundles an item's id, name and code with a callback; the class only stores the callback and
 * never invokes it.
 */
using System;
using UnityEngine;

public class DropItem {
    public int id;
    public string name;
    public string code;

    public Action onGetItemAction;

    public DropItem(int id, string name, string code, Action onGetItemAction) {
        this.id = id;
        this.name = name;
        this.code = code;    

        this.onGetItemAction = onGetItemAction;
    }
}
