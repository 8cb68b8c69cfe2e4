/*
 * Homing projectile that flies forward at speed and turns toward the nearest enemyLayer collider
 * within 10 units, for at most lifeTime seconds. It explodes when time runs out or when it touches
 * Ground or an Enemy-tagged collider; only an enemy takes damage. Each explosion hides the mesh,
 * removes FX_Flame, spawns a two-second VFX_Explosion under VFXs and destroys the bullet two
 * seconds later. isDead makes this happen once and stops all further movement.
 */
using System;
using System.Linq;
using UnityEngine;

public class WeaponScript_DroneX_GuidedBullet : MonoBehaviour
{
    public GameObject VFX_Explosion;
    public float speed = 20f;
    public float rotateSpeed = 30f;
    private float lifeTime = 1f;

    [NonSerialized]
    public LayerMask enemyLayer;
    [NonSerialized]
    public float damage;
    [NonSerialized]
    public Transform VFXs;

    private Transform targetTransform;
    /// <summary>
    /// Seconds flown so far, not the frame time; compared against lifeTime.
    /// </summary>
    private float deltaTime;
    private MeshRenderer meshRenderer;
    private bool isDead = false;

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        FindNearestEnemy();
    }

    private void Update()
    {
        if (isDead) return;

        if (deltaTime >= lifeTime)
        {
            isDead = true;
            meshRenderer.enabled = false;
            Destroy(transform.Find("FX_Flame").gameObject);
            Destroy(Instantiate(VFX_Explosion, transform.position, Quaternion.identity, VFXs), 2f);
            Destroy(gameObject, 2f);
        }
        else
        {
            // Move and Rotate
            if (targetTransform != null)
            {
                Vector3 targetDir = ((targetTransform.position + Vector3.up * 0.3f) - transform.position).normalized;
                if (targetDir == Vector3.zero)
                {
                    // A zero direction means the bullet is on the aim point, which is 0.3 units
                    // above the target's pivot. LookRotation needs a non-zero vector, and this
                    // frame's time is not added.
                    return;
                }

                transform.position += transform.forward * Time.deltaTime * speed;
                // Turn fraction per frame is 0.1 × deltaTime × rotateSpeed, for example 0.1 × 0.02
                // × 30 = 0.06 of the way.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), 0.1f * Time.deltaTime * rotateSpeed);
            }
            else
            {
                transform.position += transform.forward * Time.deltaTime * speed;
                // With no target, or once the target is destroyed, the bullet flies straight and
                // searches again each frame.
                FindNearestEnemy();
            }

            // Update Time
            deltaTime += Time.deltaTime;
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (isDead) return;

        if (collider.CompareTag("Enemy"))
        {
            isDead = true;
            meshRenderer.enabled = false;
            Destroy(transform.Find("FX_Flame").gameObject);
            collider.GetComponent<EnemyController>().hp -= damage;
            Destroy(Instantiate(VFX_Explosion, transform.position, Quaternion.identity, VFXs), 2f);
            Destroy(gameObject, 2f);
        }
        else if (collider.CompareTag("Ground"))
        {
            isDead = true;
            meshRenderer.enabled = false;
            Destroy(transform.Find("FX_Flame").gameObject);
            Destroy(Instantiate(VFX_Explosion, transform.position, Quaternion.identity, VFXs), 2f);
            Destroy(gameObject, 2f);
        }
    }

    private void FindNearestEnemy()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, 10, enemyLayer);
        if (colliders.Length != 0)
        {
            // Takes the closest collider by pivot distance; if none is found, the previous target
            // is kept.
            targetTransform = colliders.OrderBy(collider => (collider.transform.position - transform.position).magnitude).First().transform;
        }
    }
}
