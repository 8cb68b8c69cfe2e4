/*
 * Damages enemies that a laser particle effect touches, and removes its grandparent object after
 * three seconds. When particles enter a trigger, enemies near the first entering particle are
 * matched against the trigger module's collider list.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponScript_Laser : MonoBehaviour
{
    [System.NonSerialized] public LayerMask playerLayer;
    [System.NonSerialized] public LayerMask enemyLayer;
    [System.NonSerialized] public float damage;

    private ParticleSystem _particleSystem;
    private ParticleSystem.TriggerModule triggerModule;

    private void Awake()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        // The module is a handle onto the live particle system, so RemoveCollider later changes
        // the system itself.
        triggerModule = _particleSystem.trigger;
    }
    private void Start()
    {
        Destroy(transform.parent.parent.gameObject, 3.0f);
    }

    private void OnParticleTrigger()
    {
        List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();
        _particleSystem.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);

        // Only the first entering particle's position is checked, within radius 1.
        Collider[] collider = Physics.OverlapSphere(enter[0].position, 1, enemyLayer);
        if (collider.Length != 0)
        {
            foreach(Collider coll in collider)
            {
                if(coll.tag == "Enemy")
                {
                    // Only enemies still on the trigger list are hurt, and each is taken off it,
                    // so this laser never damages the same enemy twice.
                    for(int i = 0; i < triggerModule.colliderCount; i++)
                    {
                        if(triggerModule.GetCollider(i) == coll)
                        {
                            coll.GetComponent<EnemyController>().hp -= damage;
                            // The break matters here because RemoveCollider shifts later entries
                            // down, so the loop index would no longer line up.
                            triggerModule.RemoveCollider(i);
                            break;
                        }
                    }
                }
            }
        }
    }
}
