/*
 * On spawn, damages each Enemy-tagged collider on enemyLayer within collideRadius that lies in the
 * owner's front half. Each hit gets a one-second hit effect under VFXs. The parent object is
 * destroyed when the particle system stops.
 */
using System;
using UnityEngine;

public class WeaponScript_Bat_Blue : MonoBehaviour
{
    [NonSerialized]
    public LayerMask enemyLayer;
    [NonSerialized]
    public float damage;
    [NonSerialized]
    public Transform ownerTransform;
    [NonSerialized]
    public Transform VFXs;
    [NonSerialized]
    public GameObject VFX_Hit;

    public float collideRadius = 1f;

    private void Start()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, collideRadius, enemyLayer);
        if (cols.Length != 0)
        {
            foreach (var col in cols)
            {
                Vector3 dir = col.transform.position - ownerTransform.position;
                dir.y = 0;
                dir = dir.normalized;

                // A dot product of 0 or more keeps enemies in front of or exactly beside the
                // owner; one straight behind gives -1 and is skipped.
                if (Vector3.Dot(ownerTransform.forward, dir) >= 0f && col.tag == "Enemy")
                {
                    Destroy(Instantiate(VFX_Hit, col.transform.Find("VFX_HitPosition").position, Quaternion.identity, VFXs), 1f);
                    col.GetComponent<EnemyController>().hp -= damage;
                }
            }
        }
    }

    private void OnParticleSystemStopped()
    {
        Destroy(transform.parent.gameObject);
    }
}
