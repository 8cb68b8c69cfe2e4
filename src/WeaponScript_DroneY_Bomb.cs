/*
 * On first contact with a Ground-tagged collider, the bomb starts a coroutine that hides its mesh,
 * spawns an explosion under VFXs, waits one second, then subtracts damage from the hp of each
 * Enemy-tagged collider within 4 units of the explosion on enemyLayer. Bomb and effect are
 * destroyed four seconds after that damage pass.
 */
using System.Collections;
using UnityEngine;

public class WeaponScript_DroneY_Bomb : MonoBehaviour
{
    public GameObject VFX_Explosion;

    [System.NonSerialized]
    public LayerMask enemyLayer;

    [System.NonSerialized]
    public float damage;

    [System.NonSerialized]
    public Transform VFXs;

    private MeshRenderer meshRenderer;

    /// <summary>
    /// Set on the first ground hit so later trigger entries cannot start a second coroutine that
    /// would spawn another effect and deal damage again.
    /// </summary>
    private bool isDead;

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (!isDead && collider.CompareTag("Ground"))
        {
            isDead = true;
            StartCoroutine(Fire());
        }
    }

    private IEnumerator Fire()
    {
        meshRenderer.enabled = false;

        var explosion = Instantiate(VFX_Explosion, transform.position, Quaternion.identity, VFXs);

        // WaitForSeconds runs on scaled time, so a lower Time.timeScale delays the damage.
        yield return new WaitForSeconds(1f);

        Collider[] tempArray = Physics.OverlapSphere(explosion.transform.position, 4f, enemyLayer);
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

        Destroy(explosion, 4f);
        Destroy(gameObject, 4f);
    }
}
