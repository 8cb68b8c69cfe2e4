/*
 * Pulls objects tagged DropItem that enter a trigger capsule toward this object, and collects each
 * one within one unit by invoking its item's action and destroying it.
 */
using UnityEngine;

public class ItemCollector : MonoBehaviour
{
    private CapsuleCollider capsuleCollider;

    private void Awake()
    {
        capsuleCollider = GetComponent<CapsuleCollider>();
    }

    private void Update()
    {
        // The trigger radius tracks twice collectRadius, so the default 2 gives a 4-unit pull
        // range.
        if (capsuleCollider.radius != collectRadius + collectRadius)
        {
            capsuleCollider.radius = collectRadius + collectRadius;
        }
    }

    public readonly float defaultCollectRadius = 2f;
    public float collectRadius = 2f;
    public float collectSpeed = 30f;
    private float getItemRadius = 1f;

    private void OnTriggerStay(Collider collider)
    {
        if (collider.CompareTag("DropItem"))
        {
            if (Vector3.Distance(transform.position, collider.transform.position) <= getItemRadius)
            {
                GetItem(collider.GetComponent<DropItemController>());
            }
            else
            {
                Vector3 moveDir = (transform.position - collider.transform.position).normalized;
                moveDir.y = 0;
                // Moves the item at most collectSpeed × Time.deltaTime per call and never past the
                // collector.
                collider.transform.position = Vector3.MoveTowards(collider.transform.position, transform.position, collectSpeed * Time.deltaTime);
            }
        }
    }

    private void GetItem(DropItemController dropItemController)
    {
        dropItemController.dropItem.onGetItemAction?.Invoke();

        Destroy(dropItemController.gameObject);
    }
}
