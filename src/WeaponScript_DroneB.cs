/*
 * Circles orbitTargetTransform at orbitDistance and orbitHeight, facing along its direction of
 * travel, and on Fire drops a bomb. Start places it at angle 0 and sets isInited. Update advances
 * the angle by rotateSpeed radians per second, keeps it in [0, 2π) and recomputes position and
 * facing. Each bomb spawns at the drone, aimed down and parented under VFXs, with this drone's
 * enemyLayer and damage.
 */
using System;
using UnityEngine;

public class WeaponScript_DroneB : MonoBehaviour
{
    [SerializeField]
    private float orbitDistance = 5.0f;
    [SerializeField]
    private float orbitHeight = 3.0f;
    [SerializeField]
    private float rotateSpeed = 1.0f;
    [SerializeField]
    private bool isClockwise = true;
    [NonSerialized]
    public LayerMask enemyLayer;
    [NonSerialized]
    public float damage;
    [NonSerialized]
    public GameObject Prefab_Bomb;
    [NonSerialized]
    public Transform VFXs;
    [NonSerialized]
    public Transform orbitTargetTransform;
    [NonSerialized]
    public bool isInited = false;

    private float angle;

    void Start()
    {
        float x = Mathf.Cos(angle) * orbitDistance;
        float z = Mathf.Sin(angle) * orbitDistance;
        transform.position = orbitTargetTransform.position + new Vector3(x, orbitHeight, z);
        Vector3 directionToTarget = transform.position - orbitTargetTransform.position;
        directionToTarget.y = 0.0f;
        // An outward look turned -90° gives the tangent for an increasing angle: at angle 0 the
        // drone sits on +x and faces +z.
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
                // For example, 0.01 - 1 × 0.02 = -0.01 wraps to about 6.273.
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
            // A decreasing angle travels the opposite way, so the facing is flipped to match.
            rotation *= Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }

        transform.rotation = rotation;
    }

    public void Fire()
    {
        WeaponScript_DroneB_Bomb script = Instantiate(Prefab_Bomb, transform.position, Quaternion.LookRotation(Vector3.down), VFXs).transform.GetComponent<WeaponScript_DroneB_Bomb>();
        script.enemyLayer = enemyLayer;
        script.damage = damage;
        script.VFXs = VFXs;
    }
}
