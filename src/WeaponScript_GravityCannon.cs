/*
 * Area effects centred on this object: a pull that drags nearby enemies inward, a plain blast, and
 * a blast that also applies a movement-speed effect. All three scan the same 7-unit sphere on
 * enemyLayer and touch only colliders tagged Enemy. Damage and enemyLayer are not serialized, so
 * the creating code must set them before any method is called.
 */
using UnityEngine;

public class WeaponScript_GravityCannon : MonoBehaviour
{
    [System.NonSerialized] public float damage;
    [System.NonSerialized] public LayerMask enemyLayer;

    public void Attract()
    {
        Collider[] colls = Physics.OverlapSphere(transform.position, 7.0f, enemyLayer);
        if(colls.Length != 0)
        {
            foreach(Collider coll in colls)
            {
                if(coll.tag == "Enemy")
                {
                    EnemyController enemyController = coll.GetComponent<EnemyController>();
                    Vector3 direction = (transform.position - enemyController.transform.position).normalized;
                    // VelocityChange adds 10 units per second toward the centre whatever the
                    // enemy's mass.
                    enemyController.GetComponent<Rigidbody>().AddForce(direction * 10, ForceMode.VelocityChange);
                    enemyController.isKnockbacked = true;

                    // Attract deals a fixed 2, not the damage field.
                    enemyController.hp -= 2;
                }
            }
        }
    }

    public void Explode()
    {
        Collider[] colls = Physics.OverlapSphere(transform.position, 7.0f, enemyLayer);
        if (colls.Length != 0)
        {
            foreach (Collider coll in colls)
            {
                if (coll.tag == "Enemy")
                {
                    coll.GetComponent<EnemyController>().hp -= damage;
                }
            }
        }
    }

    public void ExplodeAndBind()
    {
        Collider[] colls = Physics.OverlapSphere(transform.position, 7.0f, enemyLayer);
        if (colls.Length != 0)
        {
            foreach (Collider coll in colls)
            {
                if (coll.tag == "Enemy")
                {
                    EnemyController enemyController = coll.GetComponent<EnemyController>();
                    enemyController.hp -= damage;
                    // Passes 0 and 4 to AddMovementSpeedEffect, where SlowPlasma passes 0.5 and 5.
                    enemyController.AddMovementSpeedEffect(0, 4f);
                }
            }
        }
    }

}
