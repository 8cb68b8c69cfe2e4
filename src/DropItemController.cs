using System;
using UnityEngine;

/// <summary>
/// Ties a dropped item's object to the DataManager.dropItems entry whose code its prefab names.
/// </summary>
public class DropItemController : MonoBehaviour
{
    [SerializeField] private string code;     // 드랍 아이템 코드 (exp1, stimpack, coin, Magnet ...)

    [NonSerialized] public DropItem dropItem;

    private void Awake()
    {
        dropItem = Array.Find(DataManager.instance.dropItems, item => item.code == code);
    }
}
