/*
 * Chains ring blasts that are siblings under one parent. As each ring starts, it damages every
 * enemyLayer collider within its particle shape radius. It then places the next sibling just
 * ahead, hands on enemyLayer and damage, and activates it. When a ring's particle system stops,
 * the whole parent is destroyed.
 */
using System;
using UnityEngine;

public class WeaponScript_Earthquaker : MonoBehaviour
{
    [NonSerialized]
    public LayerMask enemyLayer;
    [NonSerialized]
    public float damage;

    // Start is called before the first frame update
    public void Start()
    {
        ParticleSystem particleSystem = transform.GetComponent<ParticleSystem>();
        // The centre is raised 0.8 units; there is no tag check, so every collider found must
        // carry an EnemyController.
        Collider[] cols = Physics.OverlapSphere(transform.position + Vector3.up * 0.8f, particleSystem.shape.radius, enemyLayer);
        if (cols.Length != 0)
        {
            foreach (var col in cols)
            {
                col.GetComponent<EnemyController>().hp -= damage;
            }
        }

        int siblingIndex = transform.GetSiblingIndex();
        if (siblingIndex < transform.parent.childCount - 1)
        {
            Transform nextTransform = transform.parent.GetChild(siblingIndex + 1);
            ParticleSystem.ShapeModule nextShape = nextTransform.GetComponent<ParticleSystem>().shape;
            ParticleSystem.ShapeModule shape = this.GetComponent<ParticleSystem>().shape;

            // Rings touch edge to edge: radii of 1 and 1.5 put the next centre 2.5 units along
            // this ring's forward.
            nextTransform.position = this.transform.position + this.transform.forward * (shape.radius + nextShape.radius);

            // The next ring waits inactive until the values set here are in place.
            WeaponScript_Earthquaker script = nextTransform.GetComponent<WeaponScript_Earthquaker>();
            script.enemyLayer = enemyLayer;
            script.damage = damage;
            nextTransform.gameObject.SetActive(true);
        }
    }

    private void OnParticleSystemStopped()
    {
        Destroy(transform.parent.gameObject);
    }
}
