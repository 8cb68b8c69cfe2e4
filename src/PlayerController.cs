/*
 * Controls the player during play. Each physics step it turns the input manager's direction into
 * rigidbody velocity and animator blend values. Each frame it turns the body and the VFX start
 * transforms toward the nearest enemy or the mouse point, then pins the HP frame under the player
 * on the canvas. Health, experience and the weapon-wide multipliers are properties whose setters
 * push changes to the UI gauges, to the weapons and synergies in DataManager, and to the game
 * manager for level-up and game over. Stat bonuses are kept per source key, and every add or
 * remove recomputes the derived stats from cntCharacter. In TestMode the lifecycle methods skip
 * scene lookups and input registration, and the cntHP setter only logs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While enabled, this is the input manager's player handler. Only KeyDown acts on input.
/// </summary>
public class PlayerController : MonoBehaviour, IInputHandler {
    /// <summary>
    /// The `new` keyword hides the inherited Component.rigidbody member. The field is cached in
    /// Awake and drives velocity in FixedUpdate.
    /// </summary>
    new private Rigidbody rigidbody;
    [System.NonSerialized] public Animator animator;
    /// <summary>
    /// Smoothed animator direction relative to the facing. x is sideways and z is forward or back;
    /// FixedUpdate eases each toward -1, 0 or 1.
    /// </summary>
    private Vector3 animDir = Vector3.zero;
    [System.NonSerialized] public ItemCollector itemCollector;

    private InGame_GameManager inGame_GameManager;
    private UI_InGameController UI_inGameController;

    [Space(30)]
    private RectTransform canvas;
    private Camera UI_Camera;
    /// <summary>
    /// Offset added to the player's screen point before the HP frame is placed; a negative value
    /// puts the frame below the player.
    /// </summary>
    [SerializeField] private float HP_Frame_yOffset = -5f;
    private RectTransform HP_Frame;
    private Image HP_Gauge;
    private Image ExpBar_Gauge;
    private TMP_Text ExpBar_Level;
    [SerializeField] private Image skill_Cooldown;

    public Transform[] VFX_StartPositionTransforms;
    /// <summary>
    /// Base seconds of invincibility after a hit. Start adds defensePower * 0.01, so a defense of
    /// 20 makes it 0.25 s.
    /// </summary>
    private float invincibilityTime = 0.05f;

    private float _maxHP = 100f;
    /// <summary>
    /// Raising max HP also heals by the increase: going from 100 to 120 adds 20 HP. Lowering it
    /// adds 0, but the cntHP setter still clamps HP to the new maximum.
    /// </summary>
    public float maxHP {
        get => _maxHP;
        set {
            float baseValue = 0f;
            if (value > _maxHP) baseValue = value - _maxHP;
            _maxHP = value;
            cntHP += baseValue;
        }
    }
    private float _cntHP = 100f;
    /// <summary>
    /// A lower value is damage, and the same or higher value is assigned with a clamp. Both paths
    /// refresh the HP gauge and check for death.
    /// </summary>
    public float cntHP {
        get => _cntHP;
        set {
            if (TestMode) Debug.Log(string.Format("받은 피해: {0}", _cntHP - value));
            else {
                if (value < _cntHP) {
                    // This returns before gotDamage is set, so a hit during invincibility neither
                    // costs HP nor restarts the regeneration wait.
                    if (isInvincible) return;

                    gotDamage = true;
                    // The damage, the old HP less the new value, is scaled by
                    // (1 - damageReductionFactor) and the result clamped to [0, maxHP]. With a factor
                    // of 0.2, a 10-point hit takes 8 HP.
                    _cntHP = Mathf.Clamp(_cntHP - (_cntHP - value) * (1f - damageReductionFactor), 0f, maxHP);
                    if (!isInvincible) {
                        // ResetInvincible clears the flag after invincibilityTime, so further hits
                        // in that window are ignored.
                        isInvincible = true;
                        StartCoroutine(ResetInvincible(invincibilityTime));
                    }
                }
                else _cntHP = Mathf.Clamp(value, 0f, maxHP);

                HP_Gauge.fillAmount = _cntHP / maxHP;

                // The isDead flag makes PlayerDie run only once, even if more damage or zero
                // values arrive afterwards.
                if (!isDead && _cntHP <= 0f) {
                    isDead = true;
                    PlayerDie();
                }
            }
        }
    }

    private float _allWeaponDuration_Multipler = 1f;
    /// <summary>
    /// Durations are rescaled from each weapon's and synergy's default, so setting the multiplier
    /// again never compounds. At 1.5, a 4 s default becomes 6 s.
    /// </summary>
    public float allWeaponDuration_Multipler {
        get => _allWeaponDuration_Multipler;
        set {
            _allWeaponDuration_Multipler = value;
            foreach(Weapon weapon in DataManager.instance.weapons) weapon.duration = weapon.defaultDuration * _allWeaponDuration_Multipler;
            foreach(Synergy synergy in DataManager.instance.synergies) synergy.duration = synergy.defaultDuration * _allWeaponDuration_Multipler;
        }
    }
    private float _allWeaponDamage_Multipler = 1f;
    public float allWeaponDamage_Multipler {
        get => _allWeaponDamage_Multipler;
        set {
            _allWeaponDamage_Multipler = value;
            // Damage is truncated to an int: a default of 15 at 1.1 gives 16.5, which becomes 16.
            foreach (Weapon weapon in DataManager.instance.weapons) weapon.damage = (int)(weapon.defaultDamage * _allWeaponDamage_Multipler);
            foreach (Synergy synergy in DataManager.instance.synergies) synergy.damage = (int)(synergy.defaultDamage * _allWeaponDamage_Multipler);
        }
    }

    private float _allWeaponCooldown_Multipler = 1f;
    public float allWeaponCooldown_Multipler {
        get => _allWeaponCooldown_Multipler;
        set {
            _allWeaponCooldown_Multipler = value;
            // Each per-level cooldown entry is rebuilt from the matching entry of
            // defaultCooldownList.
            foreach (Weapon weapon in DataManager.instance.weapons) for (int i = 0; i < weapon.cooldownList.Count; i++) weapon.cooldownList[i] = weapon.defaultCooldownList[i] * _allWeaponCooldown_Multipler;
            foreach (Synergy synergy in DataManager.instance.synergies) synergy.cooldown = synergy.defaultCooldown * _allWeaponCooldown_Multipler;
            // This reads the default cooldown at the character's current level, so the multiplier
            // does not affect it. Under 1 s, the attack animation speed is the reciprocal: a 0.5 s
            // cooldown plays at 2x, and character id 2 gets twice that. At 1 s or more the
            // parameter is left untouched.
            if (cntCharacter.defaultWeapon.defaultCooldownList[cntCharacter.cntLevel] < 1f) {
                if (cntCharacter.id == 2) animator.SetFloat("AttackMultipler", (1f / cntCharacter.defaultWeapon.defaultCooldownList[cntCharacter.cntLevel]) * 2f);
                else animator.SetFloat("AttackMultipler", 1f / cntCharacter.defaultWeapon.defaultCooldownList[cntCharacter.cntLevel]);
            }
        }
    }

    [System.NonSerialized] public float expGainMultipler = 1f;
    private float _cntExp = 0f;
    [System.NonSerialized] public int level = 1;
    [System.NonSerialized] public float maxExp = 6f;
    /// <summary>
    /// Only gains are scaled by expGainMultipler; a lower or equal value is assigned as is. At 2
    /// exp, setting 5 with a multiplier of 1.5 adds 3 * 1.5 = 4.5, giving 6.5.
    /// </summary>
    public float cntExp {
        get => _cntExp;
        set {
            if (value > _cntExp) {
                float baseAmount = value - _cntExp;
                _cntExp += baseAmount * expGainMultipler;
            }
            else _cntExp = value;

            if (_cntExp >= maxExp) { // Level Up
                int levelUpCount = 0;

                // One gain can cross several levels; maxExp becomes 6 * level after each. From 0
                // at level 1, adding 100 goes 94 (L2), 82 (L3), 64 (L4), 40 (L5), 10 (L6, max 36),
                // so levelUpCount is 5.
                while (_cntExp >= maxExp) {
                    _cntExp -= maxExp;
                    level++; levelUpCount++;
                    maxExp = 6 * level;
                }

                // LevelUp is called once, with the total count, after the loop ends.
                InGame_GameManager.instance.LevelUp(levelUpCount);
            }

            ExpBar_Gauge.fillAmount = _cntExp / maxExp;
            ExpBar_Level.text = level.ToString();
        }
    }

    /// <summary>
    /// Selects which per-source dictionary AddExtraStat and RemoveExtraStat edit.
    /// </summary>
    public enum ExtraStat {
        MaxHP_Multipler,
        MovementSpeed_Multipler,
        AllWeaponDuration_Multipler,
        AllWeaponDamage_Multipler,
        AllWeaponCooldown_Multipler,
        ExpGainMultipler,
        DamageReductionFactor,
        HpRecoveryFactor,
        ItemCollectRadius,
    }
    /// <summary>
    /// Each dictionary maps a source key to that source's bonus; one key holds one value.
    /// </summary>
    public Dictionary<string, float> Extra_MaxHP_Multiplers = new Dictionary<string, float>();
    public Dictionary<string, float> Extra_MovementSpeed_Multiplers = new Dictionary<string, float>();
    public Dictionary<string, float> Extra_AllWeaponDuration_Multipler = new Dictionary<string, float>();
    public Dictionary<string, float> Extra_AllWeaponDamage_Multipler = new Dictionary<string, float>();
    public Dictionary<string, float> Extra_AllWeaponCooldown_Multipler = new Dictionary<string, float>();
    public Dictionary<string, float> Extra_ExpGainMultipler = new Dictionary<string, float>();
    private Dictionary<string, float> Extra_DamageReductionFactor = new Dictionary<string, float>();
    private Dictionary<string, float> Extra_HpRecoveryFactor = new Dictionary<string, float>();
    private Dictionary<string, float> Extra_ItemCollectRadius = new Dictionary<string, float>();
    /// <summary>
    /// Removing before adding lets a key that is already present replace its value instead of
    /// making Add throw. Every call then recomputes all derived stats.
    /// </summary>
    public void AddExtraStat(ExtraStat extraStat, string key, float value) {
        switch (extraStat) {
            case ExtraStat.MaxHP_Multipler:
                if (Extra_MaxHP_Multiplers.ContainsKey(key)) Extra_MaxHP_Multiplers.Remove(key);
                Extra_MaxHP_Multiplers.Add(key, value);
                break;
            case ExtraStat.MovementSpeed_Multipler:
                if (Extra_MovementSpeed_Multiplers.ContainsKey(key)) Extra_MovementSpeed_Multiplers.Remove(key);
                Extra_MovementSpeed_Multiplers.Add(key, value);
                break;
            case ExtraStat.AllWeaponDuration_Multipler:
                if (Extra_AllWeaponDuration_Multipler.ContainsKey(key)) Extra_AllWeaponDuration_Multipler.Remove(key);
                Extra_AllWeaponDuration_Multipler.Add(key, value);
                break;
            case ExtraStat.AllWeaponDamage_Multipler:
                if (Extra_AllWeaponDamage_Multipler.ContainsKey(key)) Extra_AllWeaponDamage_Multipler.Remove(key);
                Extra_AllWeaponDamage_Multipler.Add(key, value);
                break;
            case ExtraStat.AllWeaponCooldown_Multipler:
                if (Extra_AllWeaponCooldown_Multipler.ContainsKey(key)) Extra_AllWeaponCooldown_Multipler.Remove(key);
                Extra_AllWeaponCooldown_Multipler.Add(key, value);
                break;
            case ExtraStat.ExpGainMultipler:
                if (Extra_ExpGainMultipler.ContainsKey(key)) Extra_ExpGainMultipler.Remove(key);
                Extra_ExpGainMultipler.Add(key, value);
                break;
            case ExtraStat.DamageReductionFactor:
                if (Extra_DamageReductionFactor.ContainsKey(key)) Extra_DamageReductionFactor.Remove(key);
                Extra_DamageReductionFactor.Add(key, value);
                break;
            case ExtraStat.HpRecoveryFactor:
                if (Extra_HpRecoveryFactor.ContainsKey(key)) Extra_HpRecoveryFactor.Remove(key);
                Extra_HpRecoveryFactor.Add(key, value);
                break;
            case ExtraStat.ItemCollectRadius:
                if (Extra_ItemCollectRadius.ContainsKey(key)) Extra_ItemCollectRadius.Remove(key);
                Extra_ItemCollectRadius.Add(key, value);
                break;
        }

        UpdateExtraStat();
    }
    /// <summary>
    /// A key that is not present changes nothing, but the stats are still recomputed.
    /// </summary>
    public void RemoveExtraStat(ExtraStat extraStat, string key) {
        switch (extraStat) {
            case ExtraStat.MaxHP_Multipler:
                if (Extra_MaxHP_Multiplers.ContainsKey(key)) Extra_MaxHP_Multiplers.Remove(key);
                break;
            case ExtraStat.MovementSpeed_Multipler:
                if (Extra_MovementSpeed_Multiplers.ContainsKey(key)) Extra_MovementSpeed_Multiplers.Remove(key);
                break;
            case ExtraStat.AllWeaponDuration_Multipler:
                if (Extra_AllWeaponDuration_Multipler.ContainsKey(key)) Extra_AllWeaponDuration_Multipler.Remove(key);
                break;
            case ExtraStat.AllWeaponDamage_Multipler:
                if (Extra_AllWeaponDamage_Multipler.ContainsKey(key)) Extra_AllWeaponDamage_Multipler.Remove(key);
                break;
            case ExtraStat.AllWeaponCooldown_Multipler:
                if (Extra_AllWeaponCooldown_Multipler.ContainsKey(key)) Extra_AllWeaponCooldown_Multipler.Remove(key);
                break;
            case ExtraStat.ExpGainMultipler:
                if (Extra_ExpGainMultipler.ContainsKey(key)) Extra_ExpGainMultipler.Remove(key);
                break;
            case ExtraStat.DamageReductionFactor:
                if (Extra_DamageReductionFactor.ContainsKey(key)) Extra_DamageReductionFactor.Remove(key);
                break;
            case ExtraStat.HpRecoveryFactor:
                if (Extra_HpRecoveryFactor.ContainsKey(key)) Extra_HpRecoveryFactor.Remove(key);
                break;
            case ExtraStat.ItemCollectRadius:
                if (Extra_ItemCollectRadius.ContainsKey(key)) Extra_ItemCollectRadius.Remove(key);
                break;
        }

        UpdateExtraStat();
    }
    /// <summary>
    /// All bonuses are summed except cooldown, where the values are multiplied. Bonuses of 0.1 and
    /// 0.2 on a base of 100 HP give 130 max HP. Cooldown entries of 0.9 and 0.8 give 0.72, and an
    /// empty cooldown dictionary gives 1. This reads cntCharacter, so that field must be set first.
    /// </summary>
    public void UpdateExtraStat() {
        // This passes through the maxHP setter, so a raised maximum also heals by the difference.
        maxHP = cntCharacter.maxHP * (1f + Extra_MaxHP_Multiplers.Values.Sum());
        movementSpeed = cntCharacter.movementSpeed * (1f + Extra_MovementSpeed_Multiplers.Values.Sum());

        allWeaponDuration_Multipler = 1f + Extra_AllWeaponDuration_Multipler.Values.Sum();
        allWeaponDamage_Multipler = 1f + Extra_AllWeaponDamage_Multipler.Values.Sum();
        float allWeaponCooldown_Multipler_Base = 1f;
        foreach(float f in Extra_AllWeaponCooldown_Multipler.Values) allWeaponCooldown_Multipler_Base *= f;
        allWeaponCooldown_Multipler = allWeaponCooldown_Multipler_Base;

        expGainMultipler = 1f + Extra_ExpGainMultipler.Values.Sum();
        damageReductionFactor = Extra_DamageReductionFactor.Values.Sum();
        hpRecoveryFactor = Extra_HpRecoveryFactor.Values.Sum();
        // While a magnet is active, the 500 radius is kept; Magnet calls this method again when it
        // ends.
        if(!usingMagnetItem) itemCollector.collectRadius = itemCollector.defaultCollectRadius + Extra_ItemCollectRadius.Values.Sum();
    }

    private float hpRecoveryCycle = 3f;
    public Coroutine RecoverHP_Coroutine;
    private bool gotDamage = false;
    /// <summary>
    /// Runs each frame while the game is started. After 10 s without damage, it heals (int)(maxHP *
    /// hpRecoveryFactor) every hpRecoveryCycle seconds. With 150 max HP and a factor of 0.05, 7.5
    /// truncates to 7 HP every 3 s.
    /// </summary>
    public IEnumerator RecoverHP() {
        float noDamageTime = 0f;
        float recoverCooldown = 0f;

        while(DataManager.instance.inGameStarted) {
            if(cntHP < maxHP) {
                // A hit since the last frame restarts the 10-second wait.
                if(gotDamage) {
                    noDamageTime = 0f;
                    gotDamage = false;
                }
                else if(noDamageTime >= 10f) {
                    // Pulling the timer back by 10 keeps it at 10 or more, so healing goes on
                    // while the value stays bounded.
                    if(noDamageTime > 20f) noDamageTime -= 10f;
                    // recoverCooldown only accumulates after the 10 s wait, so the first heal
                    // comes at about 13 s.
                    if(recoverCooldown >= hpRecoveryCycle) {
                        recoverCooldown -= hpRecoveryCycle;
                        // The heal goes through the cntHP setter, which clamps it to maxHP.
                        cntHP += (int)(maxHP * hpRecoveryFactor);
                    }
                    recoverCooldown += Time.deltaTime;
                }
                noDamageTime += Time.deltaTime;
            }
            else {
                // At full HP both timers reset, so the next drop below maximum starts the wait
                // over.
                if(noDamageTime != 0f) noDamageTime = 0f;
                if(recoverCooldown != 0f) recoverCooldown = 0f;
            }

            yield return null;
        }
    }

    public Coroutine Magnet_Coroutine;
    private bool usingMagnetItem = false;
    /// <summary>
    /// Stops whatever coroutine is stored in Magnet_Coroutine. It then holds the collect radius at
    /// 500 for 3 s and restores the computed radius through UpdateExtraStat.
    /// </summary>
    public IEnumerator Magnet() {
        if(Magnet_Coroutine != null) StopCoroutine(Magnet_Coroutine);
        usingMagnetItem = true;
        itemCollector.collectRadius = 500f;

        yield return new WaitForSeconds(3f);

        usingMagnetItem = false;
        UpdateExtraStat();
        // Clearing the handle means the next call has nothing to stop.
        Magnet_Coroutine = null;
    }

    [Space(30)]
    private GameObject targetingPlane;
    [SerializeField] private LayerMask targetingLayer;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private LayerMask enemyLayer;

    public bool TestMode = false;
    public Character cntCharacter;
    public bool isInvincible, isDead;

    [System.NonSerialized] public float movementSpeed;
    public float damageReductionFactor, hpRecoveryFactor;

    /// <summary>
    /// Registering here lets InputManager route key events to KeyDown while this object is enabled.
    /// </summary>
    private void OnEnable() {
        if (TestMode) return;
        InputManager.instance.playerInputHandler = this;
    }
    private void OnDisable() {
        if (TestMode) return;
        InputManager.instance.playerInputHandler = null;
    }

    /// <summary>
    /// rigidbody and animator are cached even in TestMode. The other references come from fixed
    /// scene paths, so those objects must exist with exactly these names.
    /// </summary>
    private void Awake() {
        rigidbody = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();

        if (TestMode) return;

        itemCollector = transform.Find("GameObjects/ItemCollector").GetComponent<ItemCollector>();

        inGame_GameManager = GameObject.Find("InGame_GameManager").GetComponent<InGame_GameManager>();
        UI_inGameController = GameObject.Find("Canvas/UI_InGame").GetComponent<UI_InGameController>();

        canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
        UI_Camera = GameObject.Find("UI Camera").GetComponent<Camera>();
        HP_Frame = GameObject.Find("Canvas/UI_World/Player_HP_Frame").GetComponent<RectTransform>();
        HP_Gauge = GameObject.Find("Canvas/UI_World/Player_HP_Frame/Gauge").GetComponent<Image>();
        ExpBar_Gauge = GameObject.Find("Canvas/UI_InGame/ExpBar/GageBackground/Gage").GetComponent<Image>();
        ExpBar_Level = GameObject.Find("Canvas/UI_InGame/ExpBar/Text_Level").GetComponent<TMP_Text>();
        skill_Cooldown = GameObject.Find("Canvas/UI_InGame/Skill/Cooldown").GetComponent<Image>();

        targetingPlane = transform.Find("GameObjects/TargetingPlane").gameObject;
    }
    private void Start() {
        if (TestMode) return;

        // Targeting runs once here so the player already faces a target before the first
        // LateUpdate.
        invincibilityTime += cntCharacter.defensePower * 0.01f;
        Targeting();
    }
    /// <summary>
    /// Runs after movement. The player's world position becomes a main-camera screen point, is
    /// offset, and is converted to a canvas-local point through the UI camera for the HP frame.
    /// </summary>
    private void LateUpdate() {
        if (TestMode) return;

        Targeting();

        Vector3 worldPos;
        worldPos = Camera.main.WorldToScreenPoint(transform.position) + new Vector3(0f, HP_Frame_yOffset, 0f);

        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, worldPos, UI_Camera, out pos);
        HP_Frame.localPosition = pos;
    }
    private void FixedUpdate() {
        if (TestMode) return;
        
        // A direction magnitude of 0.1 or less counts as no input.
        if (InputManager.instance.playerDir.magnitude > 0.1f) {
            Vector3 playerForward = transform.forward;
            playerForward.y = 0f;

            // This is a signed angle around up, from the flat facing to the input direction;
            // positive is to the right. Each 90° sector picks a blend target, and each physics
            // step closes 10 * fixedDeltaTime of the gap, 20% at a 0.02 s step.
            float angle = Vector3.SignedAngle(playerForward, InputManager.instance.playerDir, Vector3.up);
            if (angle >= -45f && angle <= 45f) {
                animDir.x = Mathf.Lerp(animDir.x, 0f, 10f * Time.fixedDeltaTime);
                animDir.z = Mathf.Lerp(animDir.z, 1f, 10f * Time.fixedDeltaTime);
            }
            else if (angle > 45f && angle < 135f) {
                animDir.x = Mathf.Lerp(animDir.x, 1f, 10f * Time.fixedDeltaTime);
                animDir.z = Mathf.Lerp(animDir.z, 0f, 10f * Time.fixedDeltaTime);

            }
            else if (angle >= 135f || angle <= -135f) {
                animDir.x = Mathf.Lerp(animDir.x, 0f, 10f * Time.fixedDeltaTime);
                animDir.z = Mathf.Lerp(animDir.z, -1f, 10f * Time.fixedDeltaTime);
            }
            else if (angle > -135f && angle < -45f) {
                animDir.x = Mathf.Lerp(animDir.x, -1f, 10f * Time.fixedDeltaTime);
                animDir.z = Mathf.Lerp(animDir.z, 0f, 10f * Time.fixedDeltaTime);
            }

            animator.SetFloat("DirX", animDir.x);
            animator.SetFloat("DirZ", animDir.z);
            animator.SetBool("isWalking", true);

            // Only horizontal velocity is replaced; y is kept so gravity still applies.
            Vector3 curVelocity = InputManager.instance.playerDir.normalized * movementSpeed;
            rigidbody.linearVelocity = new Vector3(curVelocity.x, rigidbody.linearVelocity.y, curVelocity.z);
        }
        else {
            animator.SetBool("isWalking", false);
            // With no input, walking stops and the direction blend eases back to zero.
            animator.SetFloat("DirX", animDir.x = Mathf.Lerp(animDir.x, 0f, 10f * Time.fixedDeltaTime));
            animator.SetFloat("DirZ", animDir.z = Mathf.Lerp(animDir.z, 0f, 10f * Time.fixedDeltaTime));
        }
    }

    /// <summary>
    /// With auto targeting on and an enemy within 30 units, the player aims at the nearest one.
    /// Otherwise it aims at the point where the mouse ray hits the targeting plane. The body turns
    /// smoothly, while the VFX start transforms snap straight to the aim.
    /// </summary>
    private void Targeting() {
        if (DataManager.instance.autoTargeting) {
            Collider[] hitEnemies = Physics.OverlapSphere(transform.position, 30f, enemyLayer);
            if (hitEnemies.Length > 0) {
                // Sorting by squared distance puts the nearest collider first, and only that one
                // is used.
                Collider[] newHitEnemies = hitEnemies.OrderBy(collider => (transform.position - collider.transform.position).sqrMagnitude).ToArray();
                Vector3 forward = newHitEnemies[0].transform.position - transform.position;
                // Directions of 0.1 or shorter are skipped so LookRotation never gets a near-zero
                // vector.
                if (forward.magnitude > 0.1f) {
                    forward.y = 0f;
                    forward.Normalize();
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(forward), Time.deltaTime * 20f);
                }
                foreach(Transform startTransform in VFX_StartPositionTransforms) {
                    forward = newHitEnemies[0].transform.position - transform.position;
                    if (forward.magnitude > 0.1f) {
                        forward.y = 0f;
                        forward.Normalize();
                        startTransform.rotation = Quaternion.LookRotation(forward);
                    }
                }
            }
            else {
                // Moving the plane to the player's x and z at the first VFX transform's height
                // makes the mouse-ray hit sit at the height where effects start.
                targetingPlane.transform.position = new Vector3(transform.position.x, VFX_StartPositionTransforms[0].position.y, transform.position.z);
                // If the ray hits nothing, hitInfo keeps a null collider and the check below skips
                // aiming.
                Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfo, Mathf.Infinity, targetingLayer);
                if (hitInfo.collider != null) {
                    if (hitInfo.collider.CompareTag("TargetingPlane")) {
                        Vector3 forward = hitInfo.point - transform.position;
                        if (forward.magnitude > 0.1f) {
                            forward.y = 0f;
                            forward.Normalize();
                            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(forward), Time.deltaTime * 20f);
                        }
                        foreach(Transform startTransform in VFX_StartPositionTransforms) {
                            forward = hitInfo.point - transform.position;
                            if (forward.magnitude > 0.1f) {
                                forward.y = 0f;
                                forward.Normalize();
                                startTransform.rotation = Quaternion.LookRotation(forward);
                            }
                        }
                    }
                }
            }
        }
        else {
            // With auto targeting off, the mouse aim works the same way as the fallback above.
            targetingPlane.transform.position = new Vector3(transform.position.x, VFX_StartPositionTransforms[0].position.y, transform.position.z);
            Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfo, Mathf.Infinity, targetingLayer);
            if (hitInfo.collider != null) {
                if (hitInfo.collider.CompareTag("TargetingPlane")) {
                    Vector3 forward = hitInfo.point - transform.position;
                    if (forward.magnitude > 0.1f) {
                        forward.y = 0f;
                        forward.Normalize();
                        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(forward), Time.deltaTime * 20f);
                    }
                    foreach(Transform startTransform in VFX_StartPositionTransforms) {
                        forward = hitInfo.point - transform.position;
                        if (forward.magnitude > 0.1f) {
                            forward.y = 0f;
                            forward.Normalize();
                            startTransform.rotation = Quaternion.LookRotation(forward);
                        }
                    }
                }
            }
        }
    }

    private IEnumerator ResetInvincible(float invincibilityTime) {
        yield return new WaitForSeconds(invincibilityTime);
        isInvincible = false;
    }

    private void PlayerDie() {
        Debug.Log("플레이어 사망");
        inGame_GameManager.GameOver();
    }

    /// <summary>
    /// The overlay fills, startAction runs, the skill lasts skill.duration, and endAction runs. The
    /// overlay then drains linearly over skill.cooldown. canUseSkill stays false the whole time:
    /// with a 5 s duration and a 10 s cooldown, the skill is ready again after about 15 s.
    /// </summary>
    private IEnumerator UseSkill() {
        skill_Cooldown.fillAmount = 1f;

        cntCharacter.skill.startAction?.Invoke();
        yield return new WaitForSeconds(cntCharacter.skill.duration);

        cntCharacter.skill.endAction?.Invoke();

        float deltaTime = 0f;
        while (deltaTime < cntCharacter.skill.cooldown) {
            deltaTime += Time.deltaTime;
            skill_Cooldown.fillAmount = 1f - deltaTime / cntCharacter.skill.cooldown;

            yield return null;
        }

        skill_Cooldown.fillAmount = 0f;
        cntCharacter.skill.isUsing = false;
        cntCharacter.skill.canUseSkill = true;
    }

    public void KeyDown(KeyCode keyCode) {
        switch (keyCode) {
            case KeyCode.Space:
                // The flags are set before the coroutine starts, so another press cannot start a
                // second use.
                if (cntCharacter.skill.canUseSkill) {
                    cntCharacter.skill.canUseSkill = false;
                    cntCharacter.skill.isUsing = true;
                    StartCoroutine(UseSkill());
                }
                break;
            case KeyCode.T:
                // Adds 100 through the cntExp setter, so the multiplier applies and several levels
                // may be gained at once.
                cntExp += 100f;
                break;
            case KeyCode.Escape:
                UI_inGameController.Pause();
                break;
        }
    }
    /// <summary>
    /// These handlers are empty; holds, key releases, mouse buttons and the wheel trigger nothing
    /// here.
    /// </summary>
    public void KeyHold(KeyCode keyCode) {
        
    }
    public void KeyUp(KeyCode keyCode) {
        
    }

    public void MouseDown(int button) {
        
    }
    public void MouseHold(int button) {

    }
    public void MouseUp(int button) {
        
    }

    public void MouseWheelDown() {
        
    }
    public void MouseWheelUp() {
        
    }
}
