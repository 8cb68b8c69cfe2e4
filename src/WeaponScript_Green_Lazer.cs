using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The laser beam turret's projectile. Each enemy on its particle trigger is hurt once when the
/// particle meets it; after pierceCount hits the projectile ends.
/// </summary>
public class WeaponScript_Green_Lazer : MonoBehaviour
{
    [System.NonSerialized] public LayerMask playerLayer;
    [System.NonSerialized] public LayerMask enemyLayer;
    [System.NonSerialized] public float damage;
    [System.NonSerialized] public int pierceCount;
    [System.NonSerialized] public Transform VFXs;
    [System.NonSerialized] public GameObject VFX_Hit;

    private ParticleSystem _particleSystem;
    private ParticleSystem.TriggerModule triggerModule;

    private void Awake()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        triggerModule = _particleSystem.trigger;
    }

    private void OnParticleTrigger()
    {
        List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();
        _particleSystem.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);

        // As with the laser, the enemies within 1 of the entering particle are hit; each is taken off
        // the trigger so that it is hit only once.
        Collider[] colliders = Physics.OverlapSphere(enter[0].position, 1, enemyLayer);
        foreach (Collider coll in colliders)
        {
            if (pierceCount <= 0) break;
            if (coll.tag != "Enemy") continue;

            for (int i = 0; i < triggerModule.colliderCount; i++)
            {
                if (triggerModule.GetCollider(i) == coll)
                {
                    triggerModule.RemoveCollider(i);
                    coll.GetComponent<EnemyController>().hp -= damage;
                    Destroy(Instantiate(VFX_Hit, coll.transform.Find("VFX_HitPosition").position, Quaternion.identity, VFXs), 1f);
                    pierceCount--;
                    break;
                }
            }
        }

        if (pierceCount <= 0)
        {
            Destroy(transform.parent.gameObject);
        }
    }

    private void OnParticleSystemStopped()
    {
        Destroy(transform.parent.gameObject);
    }
}
