/*
 * When the bomb's trigger touches a Ground-tagged collider, it hides its mesh, subtracts damage
 * from the hp of each Enemy-tagged collider within 1.5 units on enemyLayer, and spawns an
 * explosion under VFXs, destroying both two seconds later. enemyLayer, damage and VFXs are set
 * from code, not the Inspector.
 */
using UnityEngine;

public class WeaponScript_DroneB_Bomb : MonoBehaviour
{
    public GameObject VFX_Explosion;

    [System.NonSerialized]
    public LayerMask enemyLayer;

    [System.NonSerialized]
    public float damage;

    [System.NonSerialized]
    public Transform VFXs;

    private MeshRenderer meshRenderer;

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Ground"))
        {
            // Only the mesh is hidden, so the object stays in the scene until the delayed Destroy
            // below.
            meshRenderer.enabled = false;
            Collider[] tempArray = Physics.OverlapSphere(transform.position, 1.5f, enemyLayer);
            if (tempArray.Length > 0)
            {
                foreach (Collider item in tempArray)
                {
                    if (item.CompareTag("Enemy"))
                    {
                        item.GetComponent<EnemyController>().hp -= damage;
                    }
                }
            }
            Destroy(Instantiate(VFX_Explosion, transform.position, Quaternion.identity, VFXs), 2f);
            Destroy(gameObject, 2f);
        }
    }
}
