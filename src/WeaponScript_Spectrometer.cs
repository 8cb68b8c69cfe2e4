/*
 * Keeps an emitter at a height offset above its owner while spinning around Y, taking its numbers
 * from a Synergy rather than a Weapon. Each Fire call spawns one red laser projectile per fire
 * position and registers the enemy colliders near the owner as its trigger colliders.
 * ownerTransform, synergy and the VFX fields must be set before Start.
 */
using UnityEngine;

public class WeaponScript_Spectrometer : MonoBehaviour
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
    [System.NonSerialized] public Synergy synergy;
    [System.NonSerialized] public float detectRadius;

    private void Start()
    {
        transform.position = ownerTransform.position + new Vector3(0, heightOffset, 0);
        // Start places and turns the emitter once so it is positioned in its first frame, before
        // Update takes over.
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y + (isClockwise ? (rotateSpeed * Time.deltaTime) : (-rotateSpeed * Time.deltaTime)), 0);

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
            WeaponScript_Red_Lazer projectile = _vfx.transform.GetChild(0).GetComponent<WeaponScript_Red_Lazer>();
            projectile.playerLayer = playerLayer;
            projectile.enemyLayer = enemyLayer;
            projectile.damage = synergy.damage;
            // Pierce count always uses the first ability value, so it does not depend on level; a
            // value of 3.5 becomes 3.
            projectile.pierceCount = (int) synergy.abilityValues[0];
            projectile.VFXs = VFXs;
            projectile.VFX_Hit = VFX_Hit;

            Collider[] detectedColliders;
            // The same sphere around the owner is scanned again for each fire position, so every
            // projectile gets its own copy of the nearby collider list.
            detectedColliders = Physics.OverlapSphere(ownerTransform.position, detectRadius, enemyLayer);
            for (int j = 0; j < detectedColliders.Length; j++)
            {
                triggerModule.SetCollider(j, detectedColliders[j]);
            }
            _particleSystem.Play();
        }
    }
}
