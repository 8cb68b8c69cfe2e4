/*
 * Declares an empty component, so attaching it adds no behavior.
 */
using UnityEngine;

public class Boss_HP_Bar : MonoBehaviour
{
    
}
