/*
 * Three owner values; None is zero, so a default or unassigned Owner field reads as None.
 */
using UnityEngine;

public enum Owner
{
    None,
    Player,
    Enemy
}
