/*
 * Keeps a drone circling orbitTargetTransform at orbitDistance and orbitHeight, facing along its
 * direction of travel. On Fire it launches a guided bullet from firePositionTransform. Start
 * places it at angle 0 and sets isInited. Update then advances the angle by rotateSpeed radians
 * per second, keeps it in [0, 2π) and recomputes position and facing. Bullets are parented under
 * VFXs and take their damage from weapon.damage.
 */
using System;
using UnityEngine;

public class WeaponScript_DroneA : MonoBehaviour
{
    [NonSerialized]
    public Transform VFXs;
    [NonSerialized]
    public GameObject prefab_GuidedBullet;
    [NonSerialized]
    public Weapon weapon;
    [NonSerialized]
    public LayerMask playerLayer;
    [NonSerialized]
    public LayerMask enemyLayer;
    [NonSerialized]
    public float detectRadius;
    [NonSerialized]
    public Transform orbitTargetTransform;

    public float orbitDistance = 5.0f;
    public float orbitHeight = 3.0f;
    public float rotateSpeed = 1.0f;
    public bool isClockwise = true;

    [SerializeField]
    private Transform firePositionTransform;

    private float angle;
    [NonSerialized]
    public bool isInited = false;

    void Start()
    {
        float x = Mathf.Cos(angle) * orbitDistance;
        float z = Mathf.Sin(angle) * orbitDistance;
        transform.position = orbitTargetTransform.position + new Vector3(x, orbitHeight, z);
        Vector3 directionToTarget = transform.position - orbitTargetTransform.position;
        directionToTarget.y = 0.0f;
        // Looking outward from the target and then yawing -90° gives the tangent for an increasing
        // angle: at angle 0 the drone sits on +x and faces +z.
        Quaternion rotation = Quaternion.LookRotation(directionToTarget) * Quaternion.Euler(0.0f, -90.0f, 0.0f);
        transform.rotation = rotation;
        isInited = true;
    }

    void Update()
    {
        if (isClockwise)
        {
            angle -= rotateSpeed * Time.deltaTime;
            if (angle < 0)
            {
                // Wraps back into range, for example 0.01 - 1 × 0.02 = -0.01 becomes about 6.273.
                angle += 2 * Mathf.PI;
            }
        }
        else
        {
            angle += rotateSpeed * Time.deltaTime;
            if (angle >= 2 * Mathf.PI)
            {
                angle -= 2 * Mathf.PI;
            }
        }

        float x = Mathf.Cos(angle) * orbitDistance;
        float z = Mathf.Sin(angle) * orbitDistance;
        transform.position = orbitTargetTransform.position + new Vector3(x, orbitHeight, z);
        Vector3 directionToTarget = transform.position - orbitTargetTransform.position;
        directionToTarget.y = 0.0f;
        Quaternion rotation = Quaternion.LookRotation(directionToTarget) * Quaternion.Euler(0.0f, -90.0f, 0.0f);
        if (isClockwise)
        {
            // Clockwise travel runs the other way round the circle, so the facing is turned 180°.
            rotation *= Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }

        transform.rotation = rotation;
    }

    public void Fire()
    {
        WeaponScript_DroneA_GuidedBullet script = Instantiate(prefab_GuidedBullet, firePositionTransform.position, Quaternion.LookRotation(firePositionTransform.forward), VFXs).transform.GetComponent<WeaponScript_DroneA_GuidedBullet>();
        script.enemyLayer = enemyLayer;
        script.damage = weapon.damage;
        script.VFXs = VFXs;
    }
}
