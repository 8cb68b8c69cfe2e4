using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Runs the attacks of every weapon and synergy. Play_X stops a running X, then attacks once per
/// cooldown, reading the weapon's or synergy's current values at each attack so that level-ups and
/// part bonuses take effect. Stop_X ends it and removes everything X has spawned.
/// </summary>
public class WeaponManager : MonoBehaviour
{
    public static WeaponManager instance;

    [NonSerialized]
    public float progress;

    [SerializeField] private LayerMask playerLayer;
    [SerializeField] private LayerMask enemyLayer;
    [SerializeField] private float detectRadius = 20f;          // 감지 범위 (레이저, 포탑, 드론, 지진파)
    [SerializeField] private float energySphereSpeed = 10f;     // 에너지 구체 속도
    [SerializeField] private float gravityCannonDistance = 5f;  // 중력자 대포 투사체 거리

    [SerializeField] private GameObject VFX_Hit;
    [SerializeField] private GameObject Prefab_Bat;
    [SerializeField] private GameObject Prefab_IronSlugger;
    [SerializeField] private GameObject Prefab_Laser;
    [SerializeField] private GameObject Prefab_Arachne;
    [SerializeField] private GameObject Prefab_SlowPlasma;
    [SerializeField] private GameObject Prefab_AbsoluteRealm;
    [SerializeField] private GameObject Prefab_EnergySphere;
    [SerializeField] private GameObject Prefab_EnergyExplosion;
    [SerializeField] private GameObject Prefab_LaserBeam;
    [SerializeField] private GameObject Prefab_Spectrometer;
    [SerializeField] private GameObject VFX_GreenLazer;
    [SerializeField] private GameObject VFX_RedLazer;
    [SerializeField] private GameObject Prefab_Earthquaker;
    [SerializeField] private GameObject Prefab_Rumble;
    [SerializeField] private GameObject Prefab_GravityCannon;
    [SerializeField] private GameObject Prefab_MiniBlackHole;
    [SerializeField] private GameObject Prefab_DroneA;
    [SerializeField] private GameObject Prefab_DroneX;
    [SerializeField] private GameObject Prefab_GuidedBulletA;
    [SerializeField] private GameObject Prefab_GuidedBulletX;
    [SerializeField] private GameObject Prefab_DroneB;
    [SerializeField] private GameObject Prefab_DroneY;
    [SerializeField] private GameObject Prefab_BombB;
    [SerializeField] private GameObject Prefab_BombY;

    private Transform VFXs;

    // What each weapon or synergy runs, and the object under VFXs that holds all it spawns, by name.
    private Dictionary<string, List<Coroutine>> attack_Coroutines = new Dictionary<string, List<Coroutine>>();
    private Dictionary<string, Transform> containers = new Dictionary<string, Transform>();

    private void Awake()
    {
        if (instance == null) instance = this;
        else return;

        progress = 1f;
    }

    public void Init_InGame()
    {
        VFXs = GameObject.Find("VFXs").transform;
    }

    #region Common
    /// <summary>
    /// Stops a running attack of the same name, then attacks at once and again after each cooldown.
    /// </summary>
    private void Play(string name, Func<float> cooldown, Action attack)
    {
        Stop(name);
        Run(name, Repeat(cooldown, attack));
    }

    /// <summary>
    /// Attacks now and after each cooldown; a drone or turret (ready given) first waits until its
    /// Start has put it in place, so that it does not fire from where it was spawned.
    /// </summary>
    private IEnumerator Repeat(Func<float> cooldown, Action attack, Func<bool> ready = null)
    {
        while (ready != null && !ready()) yield return null;
        while (true)
        {
            attack();
            yield return new WaitForSeconds(cooldown());
        }
    }

    private void Run(string name, IEnumerator routine)
    {
        if (!attack_Coroutines.ContainsKey(name)) attack_Coroutines.Add(name, new List<Coroutine>());
        attack_Coroutines[name].Add(StartCoroutine(routine));
    }

    /// <summary>
    /// The object under VFXs that holds what name spawns; its pieces fire their bullets, bombs and hit
    /// effects into it too.
    /// </summary>
    private Transform Container(string name)
    {
        if (!containers.ContainsKey(name) || !containers[name])
        {
            Transform container = new GameObject(name).transform;
            container.SetParent(VFXs);
            containers[name] = container;
        }
        return containers[name];
    }

    private T Spawn<T>(string name, GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Instantiate(prefab, position, rotation, Container(name)).GetComponent<T>();
    }

    private void Stop(string name)
    {
        if (attack_Coroutines.ContainsKey(name))
        {
            foreach (Coroutine coroutine in attack_Coroutines[name]) StopCoroutine(coroutine);
            attack_Coroutines.Remove(name);
        }

        if (containers.ContainsKey(name))
        {
            if (containers[name]) Destroy(containers[name].gameObject);
            containers.Remove(name);
        }
    }

    private static float WeaponCooldown(Weapon weapon)
    {
        return weapon.cooldownList[weapon.cntLevel];
    }

    /// <summary>
    /// Up to count enemies within detectRadius of the owner, picked at random.
    /// </summary>
    private List<Transform> RandomEnemies(Transform owner, int count)
    {
        List<Collider> enemies = new List<Collider>(Physics.OverlapSphere(owner.position, detectRadius, enemyLayer));
        List<Transform> picked = new List<Transform>();
        while (picked.Count < count && enemies.Count > 0)
        {
            int index = Random.Range(0, enemies.Count);
            picked.Add(enemies[index].transform);
            enemies.RemoveAt(index);
        }
        return picked;
    }

    /// <summary>
    /// A horizontal facing from the owner toward target.
    /// </summary>
    private static Quaternion FlatLook(Transform owner, Vector3 target)
    {
        Vector3 dir = target - owner.position;
        dir.y = 0f;
        return Quaternion.LookRotation(dir.magnitude > 0.1f ? dir : owner.forward);
    }
    #endregion

    #region Gun / Gemini
    public void Play_Gun(Transform[] hands, Weapon weapon)
    {
        Play("Gun", () => WeaponCooldown(weapon), () =>
        {
            Run("Gun", Shoot(hands, (int)weapon.abilityValues[weapon.cntLevel], weapon.duration, weapon.damage));
        });
    }

    public void Stop_Gun() { Stop("Gun"); }

    public void Play_Gemini(Transform[] hands, Synergy synergy)
    {
        Play("Gemini", () => synergy.cooldown, () =>
        {
            Run("Gemini", Shoot(hands, (int)synergy.abilityValues[0], synergy.duration, synergy.damage));
        });
    }

    public void Stop_Gemini() { Stop("Gemini"); }

    /// <summary>
    /// Fires count bullets spread over duration, the hands in turn. A bullet hurts the first enemy on
    /// its line.
    /// </summary>
    private IEnumerator Shoot(Transform[] hands, int count, float duration, float damage)
    {
        AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.Shooting);
        for (int i = 0; i < count; i++)
        {
            Transform hand = hands[i % hands.Length];
            if (Physics.Raycast(hand.position, hand.forward, out RaycastHit hit, Mathf.Infinity, enemyLayer) && hit.collider.CompareTag("Enemy"))
            {
                hit.collider.GetComponent<EnemyController>().hp -= damage;
            }
            yield return new WaitForSeconds(duration / count);
        }
    }
    #endregion

    #region Bat / IronSlugger
    public void Play_Bat(Transform owner, Transform hand, Weapon weapon)
    {
        Play("Bat", () => WeaponCooldown(weapon), () =>
        {
            Transform swing = Spawn<Transform>("Bat", Prefab_Bat, hand.position, Quaternion.LookRotation(owner.forward));
            WeaponScript_Bat_Blue script = swing.GetChild(0).GetComponent<WeaponScript_Bat_Blue>();
            script.enemyLayer = enemyLayer;
            script.damage = weapon.damage;
            script.ownerTransform = owner;
            script.VFXs = Container("Bat");
            script.VFX_Hit = VFX_Hit;
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.BatSwing);
        });
    }

    public void Stop_Bat() { Stop("Bat"); }

    public void Play_IronSlugger(Transform owner, Transform hand, Synergy synergy)
    {
        Play("IronSlugger", () => synergy.cooldown, () =>
        {
            Transform swing = Spawn<Transform>("IronSlugger", Prefab_IronSlugger, hand.position, Quaternion.LookRotation(owner.forward));
            WeaponScript_Bat_CyanBlue script = swing.GetChild(0).GetComponent<WeaponScript_Bat_CyanBlue>();
            script.enemyLayer = enemyLayer;
            script.damage = synergy.damage;
            script.ownerTransform = owner;
            script.VFXs = Container("IronSlugger");
            script.VFX_Hit = VFX_Hit;
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.BatSwing);
        });
    }

    public void Stop_IronSlugger() { Stop("IronSlugger"); }
    #endregion

    #region Laser / Arachne
    public void Play_Laser(Transform owner, Transform[] hands, Weapon weapon)
    {
        Play("Laser", () => WeaponCooldown(weapon), () => FireLasers("Laser", Prefab_Laser, owner, hands, weapon.damage));
    }

    public void Stop_Laser() { Stop("Laser"); }

    public void Play_Arachne(Transform owner, Transform[] hands, Synergy synergy)
    {
        Play("Arachne", () => synergy.cooldown, () => FireLasers("Arachne", Prefab_Arachne, owner, hands, synergy.damage));
    }

    public void Stop_Arachne() { Stop("Arachne"); }

    /// <summary>
    /// One laser per hand along the hand's forward. The enemies in range go onto its particle trigger,
    /// as WeaponScript_LaserBeam.Fire does.
    /// </summary>
    private void FireLasers(string name, GameObject prefab, Transform owner, Transform[] hands, float damage)
    {
        foreach (Transform hand in hands)
        {
            Transform laser = Spawn<Transform>(name, prefab, hand.position, Quaternion.LookRotation(hand.forward));
            WeaponScript_Laser script = laser.GetChild(0).GetChild(0).GetComponent<WeaponScript_Laser>();
            script.playerLayer = playerLayer;
            script.enemyLayer = enemyLayer;
            script.damage = damage;

            ParticleSystem.TriggerModule triggerModule = script.GetComponent<ParticleSystem>().trigger;
            Collider[] detectedColliders = Physics.OverlapSphere(owner.position, detectRadius, enemyLayer);
            for (int i = 0; i < detectedColliders.Length; i++)
            {
                triggerModule.SetCollider(i, detectedColliders[i]);
            }
        }
        AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.LaserBeam);
    }
    #endregion

    #region SlowPlasma / AbsoluteRealm
    public void Play_SlowPlasma(Transform owner, Weapon weapon)
    {
        Play("SlowPlasma", () => WeaponCooldown(weapon), () =>
        {
            WeaponScript_SlowPlasma script = Spawn<WeaponScript_SlowPlasma>("SlowPlasma", Prefab_SlowPlasma, owner.position, Quaternion.identity);
            script.trackTarget = owner;
            script.enemyLayer = enemyLayer;
            script.weapon = weapon;
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.ForceField);
        });
    }

    public void Stop_SlowPlasma() { Stop("SlowPlasma"); }

    public void Play_AbsoluteRealm(Transform owner, Synergy synergy)
    {
        Play("AbsoluteRealm", () => synergy.cooldown, () =>
        {
            WeaponScript_AbsoluteRealm script = Spawn<WeaponScript_AbsoluteRealm>("AbsoluteRealm", Prefab_AbsoluteRealm, owner.position, Quaternion.identity);
            script.trackTarget = owner;
            script.enemyLayer = enemyLayer;
            script.synergy = synergy;
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.ForceField);
        });
    }

    public void Stop_AbsoluteRealm() { Stop("AbsoluteRealm"); }
    #endregion

    #region EnergySphere / HighEnergyLump
    public void Play_EnergySphere(Transform owner, Weapon weapon)
    {
        Play("EnergySphere", () => WeaponCooldown(weapon), () =>
        {
            Run("EnergySphere", FlySphere("EnergySphere", owner.forward, owner, weapon));
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.EnergyBall);
        });
    }

    public void Stop_EnergySphere() { Stop("EnergySphere"); }

    public void Play_HighEnergyLump(Transform owner, Synergy synergy)
    {
        Play("HighEnergyLump", () => synergy.cooldown, () =>
        {
            // Three spheres in a fan, 30 degrees apart.
            for (int i = -1; i <= 1; i++)
            {
                Run("HighEnergyLump", FlySphere("HighEnergyLump", Quaternion.Euler(0f, 30f * i, 0f) * owner.forward, owner, synergy.weapon));
            }
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.EnergyBall);
        });
    }

    public void Stop_HighEnergyLump() { Stop("HighEnergyLump"); }

    /// <summary>
    /// The sphere flies until it meets an enemy or 3 seconds pass, then the blast appears where it is.
    /// </summary>
    private IEnumerator FlySphere(string name, Vector3 direction, Transform owner, Weapon weapon)
    {
        direction.y = 0f;
        Transform sphere = Spawn<Transform>(name, Prefab_EnergySphere, owner.position + Vector3.up, Quaternion.LookRotation(direction));
        float flightTime = 0f;
        while (flightTime < 3f && Physics.OverlapSphere(sphere.position, 0.5f, enemyLayer).Length == 0)
        {
            sphere.position += direction.normalized * energySphereSpeed * Time.deltaTime;
            flightTime += Time.deltaTime;
            yield return null;
        }

        Transform blast = Spawn<Transform>(name, Prefab_EnergyExplosion, sphere.position, Quaternion.identity);
        WeaponScript_EnergyCollector script = blast.GetChild(0).GetComponent<WeaponScript_EnergyCollector>();
        script.enemyLayer = enemyLayer;
        script.weapon = weapon;
        Destroy(sphere.gameObject);
    }
    #endregion

    #region LaserBeam / Spectrometer
    public void Play_LaserBeam(Transform owner, Weapon weapon)
    {
        Stop("LaserBeam");
        WeaponScript_LaserBeam turret = Spawn<WeaponScript_LaserBeam>("LaserBeam", Prefab_LaserBeam, owner.position + Vector3.up * 3f, Quaternion.identity);
        turret.VFXs = Container("LaserBeam");
        turret.ownerTransform = owner;
        turret.VFX_projectile = VFX_GreenLazer;
        turret.VFX_Hit = VFX_Hit;
        turret.playerLayer = playerLayer;
        turret.enemyLayer = enemyLayer;
        turret.weapon = weapon;
        turret.detectRadius = detectRadius;
        Run("LaserBeam", Repeat(() => WeaponCooldown(weapon), () =>
        {
            turret.Fire();
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.LaserBeam);
        }, () => turret.isInited));
    }

    public void Stop_LaserBeam() { Stop("LaserBeam"); }

    public void Play_Spectrometer(Transform owner, Synergy synergy)
    {
        Stop("Spectrometer");
        WeaponScript_Spectrometer turret = Spawn<WeaponScript_Spectrometer>("Spectrometer", Prefab_Spectrometer, owner.position + Vector3.up * 3f, Quaternion.identity);
        turret.VFXs = Container("Spectrometer");
        turret.ownerTransform = owner;
        turret.VFX_projectile = VFX_RedLazer;
        turret.VFX_Hit = VFX_Hit;
        turret.playerLayer = playerLayer;
        turret.enemyLayer = enemyLayer;
        turret.synergy = synergy;
        turret.detectRadius = detectRadius;
        Run("Spectrometer", Repeat(() => synergy.cooldown, () =>
        {
            turret.Fire();
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.LaserBeam);
        }, () => turret.isInited));
    }

    public void Stop_Spectrometer() { Stop("Spectrometer"); }
    #endregion

    #region Earthquaker / Rumble
    public void Play_Earthquaker(Transform owner, Weapon weapon)
    {
        Play("Earthquaker", () => WeaponCooldown(weapon), () => Quake("Earthquaker", Prefab_Earthquaker, owner, 1, weapon.damage));
    }

    public void Stop_Earthquaker() { Stop("Earthquaker"); }

    public void Play_Rumble(Transform owner, Synergy synergy)
    {
        Play("Rumble", () => synergy.cooldown, () => Quake("Rumble", Prefab_Rumble, owner, 2, synergy.damage));
    }

    public void Stop_Rumble() { Stop("Rumble"); }

    /// <summary>
    /// A ring chain at the owner toward each of chainCount random enemies, or along the owner's
    /// forward when none is near. The first ring hands its settings down the chain.
    /// </summary>
    private void Quake(string name, GameObject prefab, Transform owner, int chainCount, float damage)
    {
        List<Transform> targets = RandomEnemies(owner, chainCount);
        if (targets.Count == 0) targets.Add(null);

        foreach (Transform target in targets)
        {
            Quaternion rotation = target != null ? FlatLook(owner, target.position) : FlatLook(owner, owner.position + owner.forward);
            Transform chain = Spawn<Transform>(name, prefab, owner.position, rotation);
            WeaponScript_Earthquaker script = chain.GetChild(0).GetComponent<WeaponScript_Earthquaker>();
            script.enemyLayer = enemyLayer;
            script.damage = damage;
        }
        AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.Earthquake);
    }
    #endregion

    #region GravityCannon / MiniBlackHole
    public void Play_GravityCannon(Transform owner, Weapon weapon)
    {
        Play("GravityCannon", () => WeaponCooldown(weapon), () =>
        {
            Run("GravityCannon", Gravity("GravityCannon", Prefab_GravityCannon, owner, weapon.damage, Convert.ToInt32(weapon.abilityValues[weapon.cntLevel]), false));
        });
    }

    public void Stop_GravityCannon() { Stop("GravityCannon"); }

    public void Play_MiniBlackHole(Transform owner, Synergy synergy)
    {
        Play("MiniBlackHole", () => synergy.cooldown, () =>
        {
            Run("MiniBlackHole", Gravity("MiniBlackHole", Prefab_MiniBlackHole, owner, synergy.damage, 5, true));
        });
    }

    public void Stop_MiniBlackHole() { Stop("MiniBlackHole"); }

    /// <summary>
    /// The projectile ahead of the owner pulls once a second for the given seconds, then explodes
    /// (and binds, for the mini black hole) and goes.
    /// </summary>
    private IEnumerator Gravity(string name, GameObject prefab, Transform owner, float damage, int seconds, bool bind)
    {
        Vector3 position = owner.position + owner.forward * gravityCannonDistance + Vector3.up;
        WeaponScript_GravityCannon script = Spawn<WeaponScript_GravityCannon>(name, prefab, position, owner.rotation);
        script.damage = damage;
        script.enemyLayer = enemyLayer;

        for (int i = 0; i < seconds; i++)
        {
            script.Attract();
            yield return new WaitForSeconds(1f);
        }

        if (bind) script.ExplodeAndBind();
        else script.Explode();
        Destroy(script.gameObject);
    }
    #endregion

    #region DroneA / DroneX
    public void Play_DroneA(Transform owner, Weapon weapon)
    {
        Stop("DroneA");
        WeaponScript_DroneA drone = Spawn<WeaponScript_DroneA>("DroneA", Prefab_DroneA, owner.position, Quaternion.identity);
        drone.VFXs = Container("DroneA");
        drone.prefab_GuidedBullet = Prefab_GuidedBulletA;
        drone.weapon = weapon;
        drone.playerLayer = playerLayer;
        drone.enemyLayer = enemyLayer;
        drone.detectRadius = detectRadius;
        drone.orbitTargetTransform = owner;
        Run("DroneA", Repeat(() => WeaponCooldown(weapon), () =>
        {
            Run("DroneA", FireVolley(drone, (int)weapon.abilityValues[weapon.cntLevel], weapon.duration));
            AudioManager.instance.PlayGameSFX(AudioManager.GameSFX_List.Shooting);
        }, () => drone.isInited));
    }

    public void Stop_DroneA() { Stop("DroneA"); }

    private IEnumerator FireVolley(WeaponScript_DroneA drone, int count, float duration)
    {
        for (int i = 0; i < count; i++)
        {
            drone.Fire();
            yield return new WaitForSeconds(duration / count);
        }
    }

    /// <summary>
    /// With a cooldown of 0 the drone fires once a frame.
    /// </summary>
    public void Play_DroneX(Transform owner, Synergy synergy)
    {
        Stop("DroneX");
        WeaponScript_DroneX drone = Spawn<WeaponScript_DroneX>("DroneX", Prefab_DroneX, owner.position, Quaternion.identity);
        drone.VFXs = Container("DroneX");
        drone.prefab_GuidedBullet = Prefab_GuidedBulletX;
        drone.synergy = synergy;
        drone.playerLayer = playerLayer;
        drone.enemyLayer = enemyLayer;
        drone.detectRadius = detectRadius;
        drone.orbitTargetTransform = owner;
        Run("DroneX", Repeat(() => synergy.cooldown, drone.Fire, () => drone.isInited));
    }

    public void Stop_DroneX() { Stop("DroneX"); }
    #endregion

    #region DroneB / DroneY
    public void Play_DroneB(Transform owner, Weapon weapon)
    {
        Stop("DroneB");
        WeaponScript_DroneB drone = Spawn<WeaponScript_DroneB>("DroneB", Prefab_DroneB, owner.position, Quaternion.identity);
        drone.enemyLayer = enemyLayer;
        drone.Prefab_Bomb = Prefab_BombB;
        drone.VFXs = Container("DroneB");
        drone.orbitTargetTransform = owner;
        Run("DroneB", Repeat(() => Convert.ToSingle(weapon.abilityValues[weapon.cntLevel]), () =>
        {
            drone.damage = weapon.damage;
            drone.Fire();
        }, () => drone.isInited));
    }

    public void Stop_DroneB() { Stop("DroneB"); }

    public void Play_DroneY(Transform owner, Synergy synergy)
    {
        Stop("DroneY");
        WeaponScript_DroneY drone = Spawn<WeaponScript_DroneY>("DroneY", Prefab_DroneY, owner.position, Quaternion.identity);
        drone.enemyLayer = enemyLayer;
        drone.Prefab_Bomb = Prefab_BombY;
        drone.VFXs = Container("DroneY");
        drone.orbitTargetTransform = owner;
        Run("DroneY", Repeat(() => synergy.cooldown, () =>
        {
            drone.damage = synergy.damage;
            drone.Fire();
        }, () => drone.isInited));
    }

    public void Stop_DroneY() { Stop("DroneY"); }
    #endregion
}
