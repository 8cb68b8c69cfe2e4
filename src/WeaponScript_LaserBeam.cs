/*
 * Keeps a spinning emitter above its owner, and each Fire call spawns one laser projectile per
 * fire position. The projectile script receives layers, damage and pierce count from the weapon.
 * Its trigger module is loaded with the enemy colliders near the owner. ownerTransform, weapon and
 * the VFX fields must be assigned before Start runs.
 */
using UnityEngine;

public class WeaponScript_LaserBeam : MonoBehaviour
{
    [System.NonSerialized] public Transform VFXs;
    [System.NonSerialized] public Transform ownerTransform;
    [System.NonSerialized] public GameObject VFX_projectile;
    [System.NonSerialized] public GameObject VFX_Hit;
    [System.NonSerialized] public LayerMask playerLayer;
    [System.NonSerialized] public LayerMask enemyLayer;

    [SerializeField] private float heightOffset = 3.0f;
    [SerializeField] private float rotateSpeed = 100.0f;
    [SerializeField] private bool isClockwise = true;

    [SerializeField] private Transform[] firePositionTransforms;
    [System.NonSerialized] public bool isInited;
    [System.NonSerialized] public Weapon weapon;
    [System.NonSerialized] public float detectRadius;

    private void Start()
    {
        transform.position = ownerTransform.position + new Vector3(0, heightOffset, 0);
        // Adds rotateSpeed degrees per second around Y, negated when isClockwise is false; at 100
        // and 60 frames per second that is about 1.67 degrees per frame.
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y + (isClockwise ? (rotateSpeed * Time.deltaTime) : (-rotateSpeed * Time.deltaTime)), 0);

        // isInited marks that the first placement has happened.
        isInited = true;
    }

    private void Update()
    {
        transform.position = ownerTransform.position + new Vector3(0, heightOffset, 0);
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y + (isClockwise ? (rotateSpeed * Time.deltaTime) : (-rotateSpeed * Time.deltaTime)), 0);
    }

    public void Fire()
    {
        for(int i = 0; i < firePositionTransforms.Length; i++)
        {
            GameObject _vfx = Instantiate(VFX_projectile, firePositionTransforms[i].position, Quaternion.LookRotation(firePositionTransforms[i].forward), VFXs);
            ParticleSystem _particleSystem = _vfx.transform.GetChild(0).GetComponent<ParticleSystem>();
            ParticleSystem.TriggerModule triggerModule = _particleSystem.trigger;
            WeaponScript_Green_Lazer projectile = _vfx.transform.GetChild(0).GetComponent<WeaponScript_Green_Lazer>();
            projectile.playerLayer = playerLayer;
            projectile.enemyLayer = enemyLayer;
            projectile.damage = weapon.damage;
            // The current level's ability value is truncated to int, so 2.9 gives a pierce count
            // of 2.
            projectile.pierceCount = (int)weapon.abilityValues[weapon.cntLevel];
            projectile.VFXs = VFXs;
            projectile.VFX_Hit = VFX_Hit;

            Collider[] detectedColliders;
            detectedColliders = Physics.OverlapSphere(ownerTransform.position, detectRadius, enemyLayer);
            for (int j = 0; j < detectedColliders.Length; j++)
            {
                triggerModule.SetCollider(j, detectedColliders[j]);
            }
            // Play comes last so the trigger colliders are in place before particles emit.
            _particleSystem.Play();
        }
    }
}
