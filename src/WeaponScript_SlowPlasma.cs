/*
 * When it spawns, damages enemies within a level-dependent radius and applies a movement-speed
 * effect. After that it follows trackTarget each frame until it has no child objects left.
 */
using UnityEngine;

public class WeaponScript_SlowPlasma : MonoBehaviour
{
    public Transform trackTarget;
    public LayerMask enemyLayer;
    public Weapon weapon;

    private void Start()
    {
        // The radius is the current level's ability value, so 4 gives a 4-unit sphere.
        Collider[] colls = Physics.OverlapSphere(transform.position, (float)weapon.abilityValues[weapon.cntLevel], enemyLayer);
        if(colls.Length != 0)
        {
            foreach(Collider coll in colls)
            {
                if(coll.tag == "Enemy")
                {
                    EnemyController enemyController = coll.GetComponent<EnemyController>();
                    enemyController.hp -= weapon.damage;
                    enemyController.AddMovementSpeedEffect(0.5f, 5f);
                }
            }
        }
    }

    private void Update()
    {
        transform.position = trackTarget.position + new Vector3(0, 0.1f, 0);

        // Destroying the object once every child is gone ends the tracking.
        if (transform.childCount == 0) Destroy(gameObject);
    }
}
