/*
 * On spawn, hits every Enemy-tagged collider on enemyLayer within a radius read from
 * synergy.abilityValues[0]. Each one loses synergy.damage, is knocked away from trackTarget, is
 * flagged as knocked back and gets a movement speed effect. After that the object follows
 * trackTarget and destroys itself once it has no children left.
 */
using UnityEngine;
using System;

public class WeaponScript_AbsoluteRealm : MonoBehaviour
{
    public Transform trackTarget;
    public LayerMask enemyLayer;
    public Synergy synergy;

    private void Start()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, Convert.ToSingle(synergy.abilityValues[0]), enemyLayer);
        if (cols.Length != 0)
        {
            foreach (var col in cols)
            {
                if (col.tag == "Enemy")
                {
                    EnemyController enemy = col.GetComponent<EnemyController>();
                    enemy.hp -= synergy.damage;

                    // Points from trackTarget out to the enemy, so the impulse of 10 pushes it
                    // away.
                    Vector3 dir = -(trackTarget.position - enemy.transform.position).normalized;
                    enemy.GetComponent<Rigidbody>().AddForce(dir * 10, ForceMode.Impulse);
                    enemy.isKnockbacked = true;

                    enemy.AddMovementSpeedEffect(0.5f, 5f);
                }
            }
        }
    }

    private void Update()
    {
        transform.position = trackTarget.position + new Vector3(0, 0.1f, 0);

        if (transform.childCount == 0)
        {
            Destroy(gameObject);
        }
    }
}
