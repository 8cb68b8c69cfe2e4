/*
 * Runs one enemy from spawn to death. Awake caches the rigid body, the animator, the player as
 * target and a material per renderer. Start then sets the first heading, or makes the body
 * kinematic, according to enemyType; FixedUpdate turns moveDir into velocity; Update removes the
 * enemy when it is too far away, kills it at zero hp and turns it toward the player. Damage goes
 * through the hp setter, which flashes the materials, and slow and damage-over-time effects each
 * run as one coroutine tracked in a field. The boss runs a weighted random state machine whose
 * state coroutines set cntBossState and isActing, which FixedUpdate and Update read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// 적 기본 정보 및 이동 제어용 스크립트
/// </summary>
public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake; Start and FixedUpdate write its linearVelocity directly for every moving
    /// type, and Die freezes it.
    /// </summary>
    private Rigidbody rigid;
    /// <summary>
    /// May be null; SlowEffect checks for that, but the boss coroutines call it without a check, so
    /// the boss object needs an Animator.
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Found by scene path in Awake and used only to raise killCount in Die.
    /// </summary>
    [System.NonSerialized] private UI_InGameController UI_inGameController = null;

    /// <summary>
    /// 이동 타입
    /// </summary>
    public EnemyType enemyType;
    /// <summary>
    /// Selects the branch taken in Start, FixedUpdate and Update; the two straight types keep their
    /// heading rather than facing the player every frame.
    /// </summary>
    public enum EnemyType
    {
        Track,              //추적
        Straight,           //돌진
        Fixed,              //고정
        FixedAttack,        //정지형 공격
        Boss,               //보스
        Boss_Drone_Straight //보스 소환 드론 - 돌진
    }

    /// <summary>
    /// 추적 대상
    /// </summary>
    private Transform moveTarget;
    /// <summary>
    /// 적 처치 시 아이템 - 첫 번째 아이템 95%, 두 번째 4%, 세번째 1% 확률
    /// </summary>
    public List<GameObject> dropItemPrefabs;

    /// <summary>
    /// 체력
    /// </summary>
    private float _hp = 1f;
    /// <summary>
    /// Every damage source, including the damage-over-time coroutine, lowers hp through this
    /// setter, so each hit can trigger the flash; Update checks for hp &lt;= 0 and calls Die.
    /// </summary>
    public float hp
    {
        // Reads the backing field without side effects, so LateUpdate can poll it every frame for
        // the boss gauge.
        get { return _hp; }
        set
        {
            //피격 중이 아니고 && 체력차이가 있고 && 체력이 0보다 클 경우
            if (value > 0 && value < _hp  && GetDamageEffect_Coroutine == null)
            {

                // The coroutine clears GetDamageEffect_Coroutine when it ends, so hits that land
                // during the 0.1 s flash change hp without restarting it, and a hit that takes hp
                // to zero or below gets no flash.
                GetDamageEffect_Coroutine = StartCoroutine(GetDamageEffect(0.1f));
            }
            // Assigned even when no flash starts, so healing and lethal values are stored too.
            _hp = value;
        }
    }
    /// <summary>
    /// 기본 체력
    /// </summary>
    public float hpValue = 1f;
    /// <summary>
    /// 기본 이동속도
    /// </summary>
    public float defaultMovementSpeed = 5f;
    /// <summary>
    /// 현재 이동속도
    /// </summary>
    public float movementSpeed = 5f;
    /// <summary>
    /// 이동속도 증감 변수
    /// </summary>
    public float movementSpeedMultipler = 1f;
    /// <summary>
    /// 넉백 상태 확인용
    /// </summary>
    public bool isKnockbacked;
    /// <summary>
    /// 구속 상태 확인 (미사일 용도)
    /// </summary>
    public bool isBinded;

    /// <summary>
    /// 충돌 데미지
    /// </summary>
    public float collisionDamage = 1f;

    /// <summary>
    /// 회전용 벡터
    /// </summary>
    Vector3 rotationDir;
    /// <summary>
    /// 이동용 벡터
    /// </summary>
    Vector3 moveDir;

    /// <summary>
    /// 최대 거리
    /// </summary>
    private float maxDistance = 100f;

    /// <summary>
    /// 적 처치 이펙트를 위한 변수
    /// </summary>
    [SerializeField]
    private Renderer[] renderers;

    /// <summary>
    /// Filled in Awake from renderer.material, which in Unity gives each renderer its own material
    /// instance, so fades and flashes affect only this enemy.
    /// </summary>
    private List<Material> materials = new List<Material>();
    /// <summary>
    /// Set once by Die; Update and FixedUpdate return early on it, and the boss spawn loops stop on
    /// it.
    /// </summary>
    private bool isDead;
    /// <summary>
    /// True while a boss Roam, Backstep or attack runs, so Update does not turn the boss toward the
    /// player on top of that state's own rotation.
    /// </summary>
    private bool isActing;

    [Space(20)]
    /// <summary>
    /// 돌진형 회전 시작 거리
    /// </summary>
    public float straightStartRotateDistance = 15f;


    /// <summary>
    /// 회전속도 - 1은 crazy
    /// </summary>
    [Range(0f, 1f)]
    public float rotationSpeed = 0.1f;


    /// <summary>
    /// Used only by the FixedAttack type: every attackCooldown seconds FixedUpdate aims rotationDir
    /// at the player again.
    /// </summary>
    [Space(20)]
    public float attackCooldown = 2f;
    /// <summary>
    /// Time accumulated since the last FixedAttack re-aim and reset to 0 when it passes
    /// attackCooldown.
    /// </summary>
    private float deltaTime;

    /// <summary>
    /// 보스 변수
    /// </summary>
    private Transform enemies; //드론 소환용
    /// <summary>
    /// One step of a boss sequence; duration is read only by Idle, Roam and Walk, which is why the
    /// attack and backstep entries pass 0.
    /// </summary>
    private class StateInfo
    {
        public BossState state;
        public float duration;

        public StateInfo(BossState state, float duration)
        {
            this.state = state;
            this.duration = duration;
        }
    }
    /// <summary>
    /// One weighted option in BossAI; probability is a share out of 100, and the steps in
    /// stateInfoList run in order when the option is drawn.
    /// </summary>
    private class RandomState
    {
        public List<StateInfo> stateInfoList;
        public int probability;

        public RandomState(List<StateInfo> stateInfoList, int probability)
        {
            this.stateInfoList = stateInfoList;
            this.probability = probability;
        }
    }
    private enum BossState
    {
        Idle,
        Roam,
        Walk,
        Backstep,
        Attack1,
        Attack2,
        Attack3
    }

    /// <summary>
    /// Written by each boss state coroutine and read by FixedUpdate, which applies velocity only in
    /// Walk and Roam.
    /// </summary>
    private BossState cntBossState;

    [Space(20)]
    [SerializeField] private GameObject Prefab_boss_Drone_Straight;  //보스 - 공격 2 드론
    [SerializeField] private GameObject Prefab_boss_Turret;  //보스 - 공격 3 터렛
    [SerializeField] private GameObject VFX_Boss_Attack1; //보스 - 공격1 충격파 VFX

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    [SerializeField] private float HP_Frame_yOffset = -5f;
    private Image HP_Frame;
    private Image HP_Gauge;

    /// <summary>
    /// Holds the running slow so AddMovementSpeedEffect can compare it with a new slow and stop it;
    /// SlowEffect sets it back to null when it ends.
    /// </summary>
    Coroutine SlowEffect_Coroutine;
    /// <summary>
    /// Non-null while damage over time runs; further AddDamageOverTimeEffect calls are dropped
    /// until it clears.
    /// </summary>
    Coroutine DamageOverTimeEffect_Coroutine;
    Coroutine GetDamageEffect_Coroutine;


    /// <summary>
    /// Kept so DeathEffect can stop the boss AI before the game-over delay.
    /// </summary>
    Coroutine BossAI_Coroutine;


    /// <summary>
    /// Runs before Start, so the materials and the target exist by the time SpawnEffect and the
    /// type setup use them.
    /// </summary>
    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        UI_inGameController = GameObject.Find("Canvas/UI_InGame")?.GetComponent<UI_InGameController>();
        // The player transform is the target of every movement, rotation and distance check, so
        // InGame_GameManager must already hold its playerController.
        moveTarget = InGame_GameManager.instance.playerController.transform;

        // Parent for drones and turrets spawned by the boss attacks.
        enemies = GameObject.Find("Enemies").transform;

        foreach (Renderer renderer in renderers)
        {
            materials.Add(renderer.material);
        }
        //alpha 용 material
        foreach (Material material in materials)
        {
            // Starts the materials fully hidden so the first rendered frame does not flash before
            // SpawnEffect fades them in.
            material.SetFloat("_AlphaThreshold", 1);
        }
        // Goes through the setter; starting from _hp = 1, a larger hpValue starts no flash because
        // the value rises.
        hp = hpValue;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Fades the enemy in over one second while the type setup below runs at once.
        StartCoroutine(SpawnEffect());

        switch (enemyType)
        {
            case EnemyType.Track:
                //벡터 삼각형
                moveDir = (moveTarget.position - transform.position).normalized;
                // Flattening keeps the push horizontal so velocity never lifts the enemy;
                // FixedUpdate recomputes this each step anyway.
                moveDir.y = 0;
                break;
            case EnemyType.Straight:
                // Skips the turn when the enemy spawns on the player, since LookRotation of a
                // near-zero vector is not meaningful.
                if (Vector3.Distance(transform.position, moveTarget.position) > 0.1f)
                {
                    Vector3 dir = moveTarget.position - transform.position;
                    dir.y = 0;

                    //방향
                    transform.rotation = Quaternion.LookRotation(dir);
                }

                // A straight enemy keeps this first heading until it comes within
                // straightStartRotateDistance.
                moveDir = (moveTarget.position - transform.position).normalized;
                moveDir.y = 0;

                break;
            case EnemyType.Fixed:
                // A kinematic body ignores forces and collisions pushing it, so a fixed enemy
                // stays where it was placed.
                rigid.isKinematic = true;
                break;
            case EnemyType.FixedAttack:
                // Gives FixedAttack a first aim; FixedUpdate refreshes it every attackCooldown
                // seconds.
                rotationDir = moveTarget.position - transform.position;
                rotationDir.y = 0;
                rigid.isKinematic = true;
                break;
            case EnemyType.Boss:
                // The boss health bar is a shared UI object found by path; DeathEffect hides it
                // again.
                HP_Frame = GameObject.Find("Canvas/UI_World/Boss_HP_Frame").GetComponent<Image>();
                HP_Gauge = GameObject.Find("Canvas/UI_World/Boss_HP_Frame/Gauge").GetComponent<Image>();
                HP_Frame.enabled = true;
                HP_Gauge.enabled = true;

                moveDir = (moveTarget.position - transform.position).normalized;
                moveDir.y = 0;

                // Kept in a field so the death fade can stop the AI loop.
                BossAI_Coroutine = StartCoroutine(BossAI());
                break;
            case EnemyType.Boss_Drone_Straight:
                // Crossing the flat direction to the player with up gives a sideways vector; for a
                // player straight ahead on +z the cross is (-1,0,0), so the drone aims 2 units to
                // the player's -x side and passes beside the point it was aimed at.
                Vector3 tmp = Vector3.Cross((moveTarget.position - transform.position).normalized, Vector3.up);
                moveDir = (moveTarget.position + tmp * 2f - transform.position).normalized;
                moveDir.y = 0;

                // The drone faces its fixed travel direction once; it never turns again because
                // Update skips rotation for this type.
                transform.rotation = Quaternion.LookRotation(moveDir);

                break;
        }


    }
 
    // Update is called once per frame
    void Update()
    {

        if (isDead) return;


        // 일정거리 이상 벌어진다면 파괴
        if (Vector3.Distance(moveTarget.position, transform.position) >= maxDistance)
        {
            // Removes stragglers 100 units or more from the player with no drop or kill count.
            Destroy(gameObject);
        }
        //체력이 0일 때 죽음
        if (hp <= 0)
        {
            // Die sets isDead, so from the next frame Update returns early and Die runs only once
            // per death.
            Die(true);
        }


        //방향
        if (!isActing && enemyType != EnemyType.Straight && enemyType != EnemyType.Boss_Drone_Straight)
        {
            Vector3 rotation;
            if (Vector3.Distance(transform.position, moveTarget.position) > 0.1f)
            {
                rotation = moveTarget.position - transform.position;
                rotation.y = 0;
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(rotation), Time.deltaTime * 20f);
            }
            
        }
    }
    private void LateUpdate()
    {
        if (enemyType == EnemyType.Boss)
        {
            // Fill is the share of starting health left, for example hp 30 of hpValue 120 fills a
            // quarter of the bar.
            HP_Gauge.fillAmount = hp / hpValue;
        }
    }

    private void FixedUpdate()
    {
        // A dead enemy keeps whatever velocity state Die froze it in; no further steering runs.
        if (isDead) return;

        switch (enemyType)
        {
            case EnemyType.Track:


                if (!isKnockbacked)
                {
                    //위로 뜨는 현상 
                    moveDir = (moveTarget.position - transform.position).normalized;
                    moveDir.y = 0;
                    // The vertical velocity is kept from the body so gravity and jumps still act;
                    // only the horizontal part is steered.
                    rigid.linearVelocity = new Vector3(moveDir.x * movementSpeed, rigid.linearVelocity.y, moveDir.z * movementSpeed);
                }
                break;

            case EnemyType.Straight:
                // Outside this radius the enemy flies on the heading set in Start; inside it, it
                // turns toward the player at rotationSpeed per physics step.
                if (Vector3.Distance(transform.position, moveTarget.position) <= straightStartRotateDistance)
                {

                    rotationDir = moveTarget.position - transform.position;
                    // The move direction follows the body's current forward, which lags the target
                    // direction, so the enemy curves in rather than snapping onto the player.
                    moveDir = transform.forward;
                    rotationDir.y = 0;
                    moveDir.y = 0;

                    // rotationSpeed is a fixed fraction per physics step, not scaled by time, so
                    // 0.1 closes a tenth of the remaining angle each step and 1 turns at once.
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(rotationDir), rotationSpeed);
                }

                if (!isKnockbacked)
                {
                    rigid.linearVelocity = new Vector3(moveDir.x * movementSpeed, rigid.linearVelocity.y, moveDir.z * movementSpeed);
                }
                break;
            case EnemyType.FixedAttack:

                // Re-aims only once per cooldown, so between re-aims rotationDir holds the
                // player's old position.
                if (deltaTime > attackCooldown)
                {
                    rotationDir = moveTarget.position - transform.position;
                    rotationDir.y = 0;
                    deltaTime = 0;
                }

                // FixedUpdate reads Time.deltaTime as the fixed step, so this counts physics time.
                deltaTime += Time.deltaTime;
                break;

            case EnemyType.Boss:
                
                if(!isKnockbacked)
                {
                    // Walk re-aims at the player every step; Roam reuses the moveDir that
                    // Boss_Roam updates each frame.
                    if(cntBossState == BossState.Walk)
                    {
                        moveDir = (moveTarget.position - transform.position).normalized;
                        moveDir.y = 0;
                        rigid.linearVelocity = new Vector3(moveDir.x * movementSpeed, rigid.linearVelocity.y, moveDir.z * movementSpeed);
                    }
                    else if(cntBossState == BossState.Roam) //보스 회피기동 / roam에서 회전하면서 moveDir 계속 갱신중
                    {
                        // Boss_Roam rewrites moveDir every frame as a sideways circling direction,
                        // and this applies it as velocity.
                        rigid.linearVelocity = new Vector3(moveDir.x * movementSpeed, rigid.linearVelocity.y, moveDir.z * movementSpeed);
                    }

                }
                break;
            case EnemyType.Boss_Drone_Straight:
                if(!isKnockbacked)
                {
                    rigid.linearVelocity = new Vector3(moveDir.x * movementSpeed, rigid.linearVelocity.y, moveDir.z * movementSpeed);
                }
                break;
        }

        // Knockback is a public flag; while it is set, the movement cases above stop writing
        // velocity and physics alone slows the body.
        if (isKnockbacked)
        {
            //느리게 되면 풀림
            if (rigid.linearVelocity.magnitude < 0.2f)
            {
                // Below 0.2 units per second the knockback is treated as over and the normal
                // steering resumes on the next step.
                isKnockbacked = false;
            }
        }
    }
    /// <summary>
    /// Runs every physics step while touching the player, so the total damage depends on contact
    /// time and the physics rate.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            //플레이어 데미지
            InGame_GameManager.instance.playerController.cntHP -= collisionDamage;
        }
    }

    /// <summary>
    /// itemDrop false lets callers kill the enemy with no drop and no kill count.
    /// </summary>
    public void Die(bool itemDrop)
    {
        isDead = true;
       

        // Freezing position and rotation and disabling the collider stop the body from moving or
        // hurting the player during the two-second death fade.
        rigid.constraints = RigidbodyConstraints.FreezeAll;
        GetComponent<CapsuleCollider>().enabled = false;
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.enabled = false;
        }
        
        //아이템 드롭
        if (itemDrop)
        {
            RaycastHit hit;
            // Casts from one unit above the enemy straight down onto the Ground layer to find
            // where the item should rest.
            Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit, Mathf.Infinity, LayerMask.GetMask("Ground"));
            if (dropItemPrefabs != null && dropItemPrefabs.Count > 0)
            {
                // rand is 0 to 99: 0 to 94 picks the first item, 95 to 98 the second, 99 the
                // third.
                int rand = Random.Range(0, 100);
                GameObject spawnItem;
                if (rand < 95)
                {
                    spawnItem = dropItemPrefabs[0];
                }
                else if (rand < 99)
                {
                    // Min clamps to the last index when the list is short; with only one prefab
                    // every branch gives index 0, and with two a roll of 99 gives index 1.
                    spawnItem = dropItemPrefabs[Mathf.Min(1, dropItemPrefabs.Count - 1)];
                }
                else
                {
                    spawnItem = dropItemPrefabs[Mathf.Min(2, dropItemPrefabs.Count - 1)];
                }

                // Placed a quarter unit above the ground hit, tilted 60 degrees around x, under
                // the DropItems object.
                Instantiate(spawnItem,
                             hit.point + new Vector3(0, 0.25f, 0),
                             Quaternion.Euler(60, 0, 0),
                             GameObject.Find("DropItems").transform);
            }
           
            // Counted only for kills that can drop items, so distance despawns and itemDrop false
            // deaths are not counted.
            UI_inGameController.killCount++;
        }
        
        // The death fade ends with Destroy, or with game over for the boss, so the object stays
        // for at least two seconds after Die.
        StartCoroutine(DeathEffect());


    }

    /// <summary>
    /// 이동속도 배율 갱신 메서드 - 미사일 사용
    /// </summary>
    /// <param name="multipler">이동속도 배율</param>
    public void AddMovementSpeedEffect(float multipler,float second)
    {
        //둘 중 한명만 돌리기 ex) 슬로우중에 cc들어왔을 경우
        if(SlowEffect_Coroutine != null)
        {

            // A stronger slow (lower multiplier) replaces the running one, for example 0.3 over an
            // active 0.5; an equal or weaker one such as 0.7 is ignored, and the active slow keeps
            // its own timer.
            if (multipler < movementSpeedMultipler)
            {
                StopCoroutine(SlowEffect_Coroutine);
            }
            else
            {
                return;
            }

        }
        
        // Starting a new slow restarts the full duration with the new multiplier.
        SlowEffect_Coroutine = StartCoroutine(SlowEffect(multipler, second));
    }
    /// <summary>
    /// Sets speed from defaultMovementSpeed rather than the current speed, so slows never stack: 5
    /// with multiplier 0.5 gives 2.5, not a further cut.
    /// </summary>
    private IEnumerator SlowEffect(float multipler,float second)
    {

        movementSpeedMultipler = multipler;
        movementSpeed = defaultMovementSpeed * multipler;

        if (animator != null)
        {
            // Slows the animation by the same factor so steps match the slower movement.
            animator.SetFloat("SlowMultipler", multipler);
        }

        
        yield return new WaitForSeconds(second);
  

        // Restores the default speed and multiplier even if a later slow raised or lowered them in
        // between, since only one slow coroutine runs at a time.
        movementSpeed = defaultMovementSpeed;
        movementSpeedMultipler = 1f;
        if (animator != null)
        {
            animator.SetFloat("SlowMultipler", 1);
        }
        //속박 중일 경우 넉백 활성화
        if (isBinded)
        {
            // The bind lasts only as long as the slow that carried it.
            isBinded = false;
        }
        //코루틴 비워줌
        SlowEffect_Coroutine = null;

    }
    /// <summary>
    /// 도트딜 쓰는 메서드 - 미사일 용
    /// </summary>
    /// <param name="damage">지속뎀 수치</param>
    public void AddDamageOverTimeEffect(float damage, float second)
    {
        // A second damage-over-time effect is dropped while one runs; it neither stacks nor
        // refreshes.
        if (DamageOverTimeEffect_Coroutine != null) return;

        DamageOverTimeEffect_Coroutine = StartCoroutine(DamageOverTimeEffect(damage, second));
    }
    /// <summary>
    /// Damage is applied at once, then once per second while second stays above 0; a 3 s effect
    /// deals 3 ticks, and 2.5 s also deals 3 ticks (at 2.5, 1.5 and 0.5).
    /// </summary>
    private IEnumerator DamageOverTimeEffect(float damage, float second)
    {
        

        while(second > 0f)
        {
            // Goes through the hp setter, so each tick can flash the enemy, and Update handles a
            // lethal tick.
            hp -= damage;
            yield return new WaitForSeconds(1f);
            second--;
        }

        DamageOverTimeEffect_Coroutine = null;
    }

    /// <summary>
    /// Turns the hit highlight on for delay seconds across all materials, then off; the setter
    /// clears nothing itself, so the null at the end is what allows the next flash.
    /// </summary>
    private IEnumerator GetDamageEffect(float delay)
    {
        foreach(Material material in materials)
        {
            material.SetFloat("_GotDamage", 1f);
        }
        yield return new WaitForSeconds(delay);
        foreach (Material material in materials)
        {
            material.SetFloat("_GotDamage", 0f);
        }
        GetDamageEffect_Coroutine = null;
    }

    /// <summary>
    /// Lowers _AlphaThreshold from 1 to 0 over one second, the reverse of DeathEffect, which raises
    /// it.
    /// </summary>
    private IEnumerator SpawnEffect()
    {
        float duration = 1;
        float elapsed = 0;
        

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // For example at elapsed 0.25 the threshold is 0.75; the clamp keeps the last frame
            // from going below 0 when elapsed passes duration.
            float threshold = Mathf.Clamp01(1 - (elapsed / duration));
            foreach (Material material in materials)
            {
                material.SetFloat("_AlphaThreshold", threshold);
            }
            yield return null;
        }

        foreach (Material material in materials)
        {
            // Sets the end value exactly, since the loop's last threshold may not be 0.
            material.SetFloat("_AlphaThreshold", 0f);
        }

    }
    /// <summary>
    /// Raises _AlphaThreshold from 0 to 1 over two seconds, then removes the enemy or, for the
    /// boss, ends the game.
    /// </summary>
    private IEnumerator DeathEffect()
    {
        float duration = 2;
        float elapsed = 0;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // For example at elapsed 1 of 2 the threshold is 0.5.
            float threshold = Mathf.Clamp01(elapsed / duration);
            foreach (Material material in materials)
            {
                material.SetFloat("_AlphaThreshold", threshold);
            }
            yield return null;
        }

        foreach (Material material in materials)
        {
            material.SetFloat("_AlphaThreshold", 1);
        }

        if (enemyType == EnemyType.Boss)
        {
            // Stops the AI so no further walks or attacks run while the boss is faded out during
            // the wait.
            StopCoroutine(BossAI_Coroutine);
            HP_Frame.enabled = false;
            HP_Gauge.enabled = false;
            Debug.Log("보스 처치, 3초 후 게임 종료");

            // The boss object is not destroyed; GameOver is called after three more seconds.
            yield return new WaitForSeconds(3f);
            InGame_GameManager.instance.GameOver();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 보스 AI
    /// </summary>
    /// <returns></returns>
    private IEnumerator BossAI()
    {
        // Rebuilt each loop, because the options and weights depend on the current distance to the
        // player.
        List<RandomState> randomStateList = new List<RandomState>();

        // Holds still for one second after spawning before the first decision.
        yield return StartCoroutine(Boss_Idle(1f));

        // The loop runs until DataManager reports the game has stopped, or until DeathEffect stops
        // the coroutine.
        while(DataManager.instance.inGameStarted)
        {
            randomStateList.Clear();

            float distance = Vector3.Distance(transform.position, moveTarget.position);

            // Farther than 20 units, the boss mostly walks closer (80) and sometimes summons
            // drones or turrets (10 each).
            if (distance >= 20f) //20 ~
            {
                // Each Idle duration with Random.Range is drawn when the list is built, here
                // between 0 and 0.5 seconds.
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Walk,3),
                    new StateInfo(BossState.Idle,Random.Range(0f,0.5f))
                }, 80));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Attack2,0),
                    new StateInfo(BossState.Idle,1)
                }, 10));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Attack3,0),
                    new StateInfo(BossState.Idle,1)
                }, 10));
            }
            else if (distance >= 15f) //15~20
            {
                // From 15 to 20 units, walking still leads at 50, with roaming, a ground slam and
                // the two summons sharing the rest.
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Walk,3),
                    new StateInfo(BossState.Idle,Random.Range(0f,0.5f))
                }, 50));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Roam,3),
                    new StateInfo(BossState.Idle,Random.Range(0f,0.5f))
                }, 10));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Idle,1),
                    new StateInfo(BossState.Attack1,0),
                    new StateInfo(BossState.Idle,1)
                }, 10));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Idle,0.5f),
                    new StateInfo(BossState.Attack2,0),
                    new StateInfo(BossState.Idle,1)
                }, 15));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Idle,0.5f),
                    new StateInfo(BossState.Attack3,0),
                    new StateInfo(BossState.Idle,1)
                }, 15));
            }
            else if (distance >= 10f) //10~15
            {
                // From 10 to 15 units, the ground slam rises to 25 and a backstep becomes
                // possible.
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Walk,3),
                    new StateInfo(BossState.Idle,Random.Range(0f,0.5f))
                }, 40));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Roam,3),
                    new StateInfo(BossState.Idle,Random.Range(0f,0.5f))
                }, 10));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Idle,1),
                    new StateInfo(BossState.Attack1,0),
                    new StateInfo(BossState.Idle,1)
                }, 25));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Idle,0.5f),
                    new StateInfo(BossState.Attack2,0),
                    new StateInfo(BossState.Idle,1)
                }, 7));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Idle,0.5f),
                    new StateInfo(BossState.Attack3,0),
                    new StateInfo(BossState.Idle,1)
                }, 8));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Backstep,0),
                    new StateInfo(BossState.Idle,0.1f)
                }, 10));
            }
            else if (distance >= 5f) //5~10
            {
                // From 5 to 10 units, the five options have equal weight, 20 each.
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Roam,3),
                    new StateInfo(BossState.Idle,Random.Range(0f,0.5f))
                }, 20));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Attack1,0),
                    new StateInfo(BossState.Idle,1)
                }, 20));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Attack2,0),
                    new StateInfo(BossState.Idle,1)
                }, 20));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Attack3,0),
                    new StateInfo(BossState.Idle,1)
                }, 20));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Backstep,0),
                    new StateInfo(BossState.Idle,0.1f)
                }, 20));
            }
            else if (distance >= 3f) //3~5
            {
                // From 3 to 5 units, the slam always comes after a backstep that first opens
                // distance.
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Roam,3),
                    new StateInfo(BossState.Idle,Random.Range(0f,0.5f))
                }, 25));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Backstep,0),
                    new StateInfo(BossState.Idle,0.1f),
                    new StateInfo(BossState.Attack1,0),
                    new StateInfo(BossState.Idle,1)
                }, 25));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Attack2,0),
                    new StateInfo(BossState.Idle,1)
                }, 25));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Attack3,0),
                    new StateInfo(BossState.Idle,1)
                }, 25));
            }
            else //3 이하
            {
                // Under 3 units, half the time the boss backsteps and slams; walking is never
                // offered this close.
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Roam,3),
                    new StateInfo(BossState.Idle,Random.Range(0f,0.5f))
                }, 25));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Backstep,0),
                    new StateInfo(BossState.Idle,0.1f),
                    new StateInfo(BossState.Attack1,0),
                    new StateInfo(BossState.Idle,1)
                }, 50));
                randomStateList.Add(new RandomState(new List<StateInfo>
                {
                    new StateInfo(BossState.Attack3,0),
                }, 25));
            }

            // Each band's weights add up to 100, so a roll of 0 to 99 always falls in one option:
            // at 12 units the running sums are 40, 50, 75, 82, 90, 100, so a roll of 55 picks the
            // third, Idle 1 s, Attack1, Idle 1 s.
            int tmp = Random.Range(0, 100);
            int probability = 0;
            foreach (var state in randomStateList)
            {
                probability += state.probability;
              
               
                if (tmp < probability)
                {
                    foreach (var stateInfo in state.stateInfoList)
                    {
                        switch (stateInfo.state)
                        {
                            case BossState.Idle:
                                // Each step is awaited, so the steps of a sequence run one after
                                // another and the next decision waits for the whole sequence.
                                yield return StartCoroutine(Boss_Idle(stateInfo.duration));
                                break;
                            case BossState.Roam:
                                yield return StartCoroutine(Boss_Roam(stateInfo.duration));
                                break;
                            case BossState.Walk:
                                yield return StartCoroutine(Boss_Walk(stateInfo.duration));
                                break;
                            case BossState.Backstep:
                                yield return StartCoroutine(Boss_Backstep());
                                break;
                            case BossState.Attack1:
                                yield return StartCoroutine(Boss_Attack1());
                                break;
                            case BossState.Attack2:
                                yield return StartCoroutine(Boss_Attack2());
                                break;
                            case BossState.Attack3:
                                yield return StartCoroutine(Boss_Attack3());
                                break;
                        }
                    }
                    // Stops the weighted search once one sequence has run, so only one option runs
                    // per loop.
                    break;
                }
            }
            // Waits one frame before the next decision.
            yield return null;
        }
    }
    private IEnumerator Boss_Idle(float duration)
    {
       
        // Setting Idle also ends the Walk or Roam velocity in FixedUpdate; every Walk and Roam
        // sequence is followed by an Idle step for that reason.
        cntBossState = BossState.Idle;
        yield return new WaitForSeconds(duration);
    }
    /// <summary>
    /// FixedUpdate does the moving while cntBossState is Walk; this coroutine only times the walk
    /// and sets the animation.
    /// </summary>
    private IEnumerator Boss_Walk(float duration)
    {
       
        animator.SetBool("isWalking", true);
        cntBossState = BossState.Walk;
        while(duration > 0f)
        {
            // Ends the walk early once the boss is within 3 units, so it does not push into the
            // player.
            if (Vector3.Distance(transform.position, moveTarget.position) < 3f)
            {
               break;
            }
            duration -= Time.deltaTime;
            yield return null;
        }

        animator.SetBool("isWalking", false);

    }
    /// <summary>
    /// Circles the player for duration seconds in a randomly chosen direction, facing 45 degrees
    /// off the travel direction toward the turn.
    /// </summary>
    private IEnumerator Boss_Roam(float duration)
    {

        isActing = true;

        animator.SetBool("isWalking", true);
        cntBossState = BossState.Roam;

        int randomNumber = Random.Range(0, 100);

        // Coin toss: rolls 0 to 49 circle one way (-1), 50 to 99 the other (1).
        int dirMultipler = -1;
        if (randomNumber < 50) dirMultipler = -1;
        else dirMultipler = 1;



        while (duration > 0f)
        {

            //회전방향 바꾸기 
            Vector3 coroutinDir = Vector3.Cross((moveTarget.position - transform.position), Vector3.up * dirMultipler);
            moveDir = coroutinDir.normalized;

            // isActing is true, so this is the only rotation applied while roaming.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(moveDir) * Quaternion.Euler(0, 45 * dirMultipler, 0), Time.deltaTime * 20f);

            duration -= Time.deltaTime;
            yield return null;
        }

        isActing = false;

        animator.SetBool("isWalking", false);
    }
    /// <summary>
    /// Jumps backward about 0.21 s into the animation, then keeps isActing set for about 1.92 s
    /// more, a total of 51/24 s.
    /// </summary>
    private IEnumerator Boss_Backstep()
    {
      
        cntBossState = BossState.Backstep;
        isActing = true;
        animator.SetTrigger("Backstep");

        //애니메이션 중간쯤
        yield return new WaitForSeconds(5f / 24f);
        float upPower = 4000f;
        // The impulse is twice as strong backward as upward and is applied once, so the arc comes
        // from physics; cntBossState Backstep means FixedUpdate leaves the velocity alone.
        rigid.AddForce((-transform.forward * 2 + Vector3.up) * upPower, ForceMode.Impulse);

        yield return new WaitForSeconds(46f / 24f);
        isActing = false;


    }
    /// <summary>
    /// Spawns the shockwave 0.5 s into the slam at chest height facing forward, then holds isActing
    /// about 0.52 s longer.
    /// </summary>
    private IEnumerator Boss_Attack1()
    {
        

        cntBossState = BossState.Attack1;
        isActing = true;
        animator.SetTrigger("Attack1");


        //지면찍은 후
        yield return new WaitForSeconds(0.5f);

        Instantiate(VFX_Boss_Attack1, transform.position + (Vector3.up * 1.8f), Quaternion.LookRotation(transform.forward));

        yield return new WaitForSeconds(12.5f / 24f);
        isActing = false;
    }

    /// <summary>
    /// After a 2.5 s windup, places 16 drones on a ring of radius 30 around the player, 22.5
    /// degrees apart; i = 0 is 30 units along +z and i = 4 is 30 units along +x.
    /// </summary>
    private IEnumerator Boss_Attack2()
    {
       

        cntBossState = BossState.Attack2;
        isActing = true;
        animator.SetTrigger("Attack2");


        // isActing is released before the spawn, so the boss turns toward the player again as the
        // drones appear.
        yield return new WaitForSeconds(2.5f);

        isActing = false;


        //16방위 드론 소환
        int max = 16;
        float theta = 360f / max;

        for (int i = 0; i < max; i++)
        {
            float radian = theta * Mathf.Deg2Rad;
            float sinValue = Mathf.Sin(radian * i);
            float cosValue = Mathf.Cos(radian * i);
            Vector3 spawnPos = moveTarget.position + new Vector3(sinValue * 30, 0, cosValue * 30);
            
            //높이 측정
            RaycastHit hit;
            // Casts down from one unit above the ring point, up to 100 units, to put the spawn on
            // the ground.
            Physics.Raycast(spawnPos + Vector3.up, Vector3.down, out hit, 100, LayerMask.GetMask("Ground"));
            spawnPos.y = hit.point.y;
            
            // Checks death before each spawn and ends the attack at once if the boss is dead.
            if (isDead) yield break;

            // Each drone starts as a Boss_Drone_Straight, so its Start aims it past the player's
            // side.
            Instantiate(Prefab_boss_Drone_Straight, spawnPos, Quaternion.identity, enemies);
        }



    }
    /// <summary>
    /// Same pattern as Attack2 but with 30 turrets on a ring of radius 15, 12 degrees apart, closer
    /// around the player.
    /// </summary>
    private IEnumerator Boss_Attack3()
    {


        cntBossState = BossState.Attack3;
        isActing = true;
        animator.SetTrigger("Attack2");


        yield return new WaitForSeconds(2.5f);

        isActing = false;


        //30방위 터렛 소환
        int max = 30;
        float theta = 360f / max;

        for (int i = 0; i < max; i++)
        {
            float radian = theta * Mathf.Deg2Rad;
            float sinValue = Mathf.Sin(radian * i);
            float cosValue = Mathf.Cos(radian * i);
            // For example i = 15 is 180 degrees, so the turret goes 15 units along -z from the
            // player.
            Vector3 spawnPos = moveTarget.position + new Vector3(sinValue * 15f, 0, cosValue * 15f);
            //높이 측정
            RaycastHit hit;
            Physics.Raycast(spawnPos + Vector3.up, Vector3.down, out hit, 100, LayerMask.GetMask("Ground"));
            spawnPos.y = hit.point.y;

            if (isDead) yield break;

            // Turrets go under the same Enemies parent as the drones.
            Instantiate(Prefab_boss_Turret, spawnPos, Quaternion.identity, enemies);
        }

    }



  
}
