/*
 * Moves its object forward at speed units per second and removes it after ten seconds. On touching
 * a Player-tagged collider, it subtracts damage from that object's PlayerController HP.
 */
using UnityEngine;

public class Boss_Attack1 : MonoBehaviour
{
    [SerializeField] private float damage = 1f;
    [SerializeField] private float speed = 1f;

    private void Start() {
        Destroy(gameObject, 10f);
    }

    private void Update() {
        transform.position += transform.forward * Time.deltaTime * speed;        
    }

    private void OnTriggerEnter(Collider collider) {
        if(collider.CompareTag("Player")) {
            collider.GetComponent<PlayerController>().cntHP -= damage;
        }
    }
}
