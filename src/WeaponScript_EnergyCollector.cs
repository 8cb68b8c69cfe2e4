/*
 * Deals one burst of weapon damage to enemies tagged Enemy within 3 units of where this object
 * spawns, then removes its parent once its particle system stops.
 */
using UnityEngine;

public class WeaponScript_EnergyCollector : MonoBehaviour
{
    public LayerMask enemyLayer;
    public Weapon weapon;

    private void Start()
    {
        Collider[] colls = Physics.OverlapSphere(transform.position, 3, enemyLayer);
        if(colls.Length != 0)
        {
            foreach(Collider coll in colls)
            {
                if(coll.tag == "Enemy")
                {
                    coll.GetComponent<EnemyController>().hp -= weapon.damage;
                }
            }
        }
    }

    private void OnParticleSystemStopped()
    {
        // The parent is destroyed, not this object, so the whole effect goes with it.
        Destroy(transform.parent.gameObject);
    }
}
