/*
 * Acts as the shared game-data store: it builds the catalogue of synergies, weapons, skills,
 * characters, parts, drop items and upgrade items, and holds the currency, slot and selection
 * state that other scripts read through the static instance. LoadDataAsync_Coroutine must run
 * before ResetData or GetPartIndex, because both index arrays that only exist after loading. The
 * gameplay lambdas stored on catalogue entries read the playerController field when they are
 * invoked, not when they are built, so Init_InGame only has to run before any attack, stop, skill,
 * equip or pickup action fires. ResetData returns the mutable weapon, synergy, part and skill
 * state to its defaults between runs.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DataManager : MonoBehaviour {
    /// <summary>
    /// Set by the first DataManager to reach Awake; a later instance leaves it unchanged.
    /// </summary>
    public static DataManager instance;
    /// <summary>
    /// Loading fraction from 0 to 1, raised in steps by LoadDataAsync_Coroutine as each catalogue
    /// is built.
    /// </summary>
    [System.NonSerialized] public float progress;
    public bool isFirstGame;
    public bool inGameStarted;
    public bool inGamePaused;
    // default Data
    [SerializeField] Sprite[] character_Skill_Icons;
    [SerializeField] Sprite[] characterSelection_Button_Illusts;
    [SerializeField] Sprite[] characterSelection_Info_Illusts;
    [SerializeField] Sprite[] manage_Button_Illusts;
    [SerializeField] Sprite[] manage_Standing_Illusts;
    [SerializeField] Sprite[] manage_Weapon_Icons;
    [SerializeField] Sprite[] screenSettings_Standing_Illusts;
    [SerializeField] Sprite[] screenSettings_Button_Illusts;
    [SerializeField] Sprite[] screenSettings_Background_Illusts;
    [SerializeField] Sprite[] weaponSprites;
    [SerializeField] Sprite[] synergySprites;
    [SerializeField] Sprite[] partSprites;
    [SerializeField] Sprite[] otherItemSprites;
    public List<GameObject> playerPrefabs = new List<GameObject>();
    /// <summary>
    /// Private so that only the lambdas built here can read it; skill entry i belongs to character
    /// i.
    /// </summary>
    Skill[] skills;
    [System.NonSerialized] public Character[] characters;
    [System.NonSerialized] public Weapon[] weapons;
    [System.NonSerialized] public Synergy[] synergies;
    [System.NonSerialized] public Part[] parts;
    [System.NonSerialized] public DropItem[] dropItems;
    [System.NonSerialized] public UpgradeItem[] upgradeItems;
    int _coin;
    /// <summary>
    /// Persistent currency. Besides direct writes, it also grows through the inGameCoin setter.
    /// </summary>
    public int coin {
        get { return _coin; }
        set {
            _coin = value;
        }
    }
    [System.NonSerialized] public int crystal;
    int _inGameCoin;
    /// <summary>
    /// Run-scoped coin count. Every increase is also added to coin, but a decrease leaves coin
    /// alone. For example, raising it from 100 to 150 adds 50 to coin, and ResetData setting it
    /// back to 0 removes nothing.
    /// </summary>
    public int inGameCoin {
        get { return _inGameCoin; }
        set {
            // The variation is measured against the old value before that value is overwritten.
            // Assigning the same number again therefore adds nothing.
            int variation = value - _inGameCoin;
            if (variation > 0) {
                coin += variation;
            }
            _inGameCoin = value;
        }
    }
    /// <summary>
    /// Its capacity is weaponSlotCount, but nothing in this class checks that limit when entries
    /// are added.
    /// </summary>
    [System.NonSerialized] public List<object> weaponSlots = new List<object>();
    [System.NonSerialized] public int weaponSlotCount = 5;
    [System.NonSerialized] public List<Part> partSlots = new List<Part>();
    [System.NonSerialized] public int partSlotCount = 5;
    /// <summary>
    /// The character chosen for the run; the name is used as written.
    /// </summary>
    [System.NonSerialized] public Character seletedCharacter;
    [System.NonSerialized] public MapController.MapName seletedMap;
    [System.NonSerialized] public int screenSettings_selected_Standing;
    [System.NonSerialized] public int screenSettings_selected_Background;
    [System.NonSerialized] public bool autoTargeting;
    [System.NonSerialized] public int selectedHue;
    /// <summary>
    /// Cached from the in-game manager by Init_InGame. Until then it is null, and any action that
    /// touches it would fail.
    /// </summary>
    PlayerController playerController;

    /// <summary>
    /// Only the first instance registers itself. A later one returns before the starting coin
    /// assignment, so it cannot overwrite the shared balance.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            return;
        }

        // for test
        coin = 10000;
    }

    /// <summary>
    /// Forces Unity's layout system to recalculate each RectTransform immediately and in list
    /// order. This matters when sizes are read in the same frame in which content changed.
    /// </summary>
    public void RebuildLayout(List<RectTransform> rebuildLayoutList) {
        foreach (var list in rebuildLayoutList) {
            LayoutRebuilder.ForceRebuildLayoutImmediate(list);
        }
    }
    /// <summary>
    /// Linear search that returns the first sprite whose asset name matches exactly, or null when
    /// none does. A misspelled name therefore gives a catalogue entry with no image instead of an
    /// error.
    /// </summary>
    Sprite GetSprite(Sprite[] targetArray, string spriteName) {
        foreach (var sprite in targetArray) {
            if (sprite.name == spriteName) {
                return sprite;
            }
        }
        return null;
    }
    /// <summary>
    /// Compares part codes, such as the ones weapons name as their linked part, and returns the
    /// array position or -1 when the code is absent. It needs parts to be loaded.
    /// </summary>
    public int GetPartIndex(string partCode) {
        for (int i = 0; i < parts.Length; i++) {
            if(parts[i].code == partCode) {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Call this when the in-game scene is ready. All stored actions use the player controller
    /// cached here.
    /// </summary>
    public void Init_InGame() {
        playerController = InGame_GameManager.instance.playerController;
        inGameStarted = true;
    }
    /// <summary>
    /// Run reset. It needs LoadDataAsync_Coroutine to have completed, because it indexes
    /// characters, weapons, synergies, parts and skills.
    /// </summary>
    public void ResetData() {
        // Lowering to 0 goes through the setter, so the persistent coin total keeps what was
        // earned.
        inGameCoin = 0;
        if (weaponSlots.Count > 0) {
            weaponSlots.Clear();
        }
        if (partSlots.Count > 0) {
            partSlots.Clear();
        }
        // Weapons 0 to 2 are the characters' default weapons and share index i with their
        // character. A character at max level starts with its weapon maxed and its synergy active;
        // otherwise the weapon level copies the character level, so a level-3 character below max
        // gets a level-3 weapon.
        for (int i = 0; i < 3; i++) {
            if(characters[i].cntLevel == characters[i].maxLevel) {
                weapons[i].cntLevel = weapons[i].maxLevel;
                weapons[i].isSynergy = true;
            } else {
                weapons[i].cntLevel = characters[i].cntLevel;
                weapons[i].isSynergy = false;
            }

            // 변이된 무기 정보 초기화
            weapons[i].damage = weapons[i].defaultDamage;
            weapons[i].duration = weapons[i].defaultDuration;
            // Cooldowns are restored element by element, so defaultCooldownList must be at least
            // as long as cooldownList.
            for (int j = 0; j < weapons[i].cooldownList.Count; j++) {
                weapons[i].cooldownList[j] = weapons[i].defaultCooldownList[j];
            }
        }
        // Weapons from index 3 up are not tied to a character. They start each run unowned at
        // level 0 with no synergy.
        for (int i = 3; i < weapons.Length; i++) {
            weapons[i].cntLevel = 0;
            weapons[i].isSynergy = false;

            // 변이된 무기 정보 초기화
            weapons[i].damage = weapons[i].defaultDamage;
            weapons[i].duration = weapons[i].defaultDuration;
            for (int j = 0; j < weapons[i].cooldownList.Count; j++) {
                weapons[i].cooldownList[j] = weapons[i].defaultCooldownList[j];
            }
        }
        // Undoes any in-run changes to synergy stats. The synergies' weapon link and actions are
        // kept.
        for (int i = 0; i < synergies.Length; i++) {
            synergies[i].damage = synergies[i].defaultDamage;
            synergies[i].duration = synergies[i].defaultDuration;
            synergies[i].cooldown = synergies[i].defaultCooldown;
        }
        // Part levels drop to 0. Any stat a part already added to the player is not removed here.
        foreach (var part in parts) {
            part.cntLevel = 0;
        }
        // Makes every character skill usable again at the start of the next run.
        foreach (var skill in skills) {
            skill.canUseSkill = true;
        }
    }

    /// <summary>
    /// Starts the loader on this MonoBehaviour, so the loader stops if this object is disabled or
    /// destroyed.
    /// </summary>
    public void LoadDataAsync() {
        StartCoroutine(LoadDataAsync_Coroutine());
    }
    /// <summary>
    /// The only yield is at the end, so all construction runs inside the StartCoroutine call. By
    /// the time another script checks in a later frame, progress already reads 1.
    /// </summary>
    IEnumerator LoadDataAsync_Coroutine() {
        progress = 0f;
        // 무기별 시너지(정보 입력 -> 스프라이트 불러오기) -> 액션 초기화
        synergies = new Synergy[] {
            new Synergy(0, "제미니 핸드캐논", "gemini", "브리지트가 전방을 향해 총알을 빠르게 난사합니다.",
            GetSprite(synergySprites, "Synergy0_Gemini"), 10, 1.0f, 0.5f, new List<object>{50}),
            new Synergy(1, "아이언 슬러거", "ironSlugger", "배트가이가 배트를 크게 휘둘러 주변 적에게 피해를 입힙니다.",
            GetSprite(synergySprites, "Synergy1_IronSluger"), 10, 1.0f, 1, new List<object>{0}),
            new Synergy(2, "플럼 아라크네", "arachne", "벨라트릭스가 집게발을 이용해 레이저를 발사합니다.",
            GetSprite(synergySprites, "Synergy2_Arachne"), 10, 1.0f, 3, new List<object>{0}),
            new Synergy(3, "절대영역", "absoluteRealm", "캐릭터를 중심으로 5m 내에 적을 둔화시키는 영역 생성, 5초마다 적을 밀어냄",
            GetSprite(synergySprites, "Synergy3_Absoluteream"), 5, 1.0f, 1, new List<object>{5}),
            new Synergy(4, "고에너지 응집체", "highEnergyLump", "적과 부딫히거나, 발사 후 3초가 지나면 폭발하는 투사체를 부채꼴 세 방향으로 발사",
            GetSprite(synergySprites, "Synergy4_Highenergylump"), 25, 1.0f, 10, new List<object>{0}),
            new Synergy(5, "레이저 분광기", "spectrometer", "적을 최대 13회 관통하는 투사체를 십자(+) 방향으로 발사, 벽에 반사",
            GetSprite(synergySprites, "Synergy5_Blender"), 20, 1.0f, 1, new List<object>{13}),
            new Synergy(6, "땅울림", "rumble", "무작위 2방향의 적을 추적하며 크기가 6회까지 증가하는 충격파 발사",
            GetSprite(synergySprites, "Synergy6_Rumble"), 15, 1.0f, 5, new List<object>{0}),
            new Synergy(7, "미니블랙홀", "miniBlackHole", "5초 동안 주변 적을 끌어당기고 폭발 후 4초간 속박하는 투사체 발사",
            GetSprite(synergySprites, "Synergy7_MiniBlackHole"), 20, 1.0f, 2, new List<object>{0}),
            new Synergy(8, "드론 : 카트시", "droneX", "캐릭터 주변을 시계방향으로 회전하며 유도탄을 쉬지않고 발사하는 드론",
            GetSprite(synergySprites, "Synergy8_DroneX"), 10, 1.0f, 0, new List<object>{0}),
            new Synergy(9, "드론 : 반시", "droneY", "캐릭터 주변을 반시계방향으로 회전하며 폭탄을 5초마다 투하하는 드론",
            GetSprite(synergySprites, "Synergy9_DroneY"), 20, 1.0f, 5, new List<object>{5})
        };
        // Attack actions forward to the WeaponManager singleton, each with the transforms its
        // effect needs. Each one passes its own synergy entry, so changes made to that entry's
        // stats during the run affect later attacks.
        synergies[0].attackAction = () => { WeaponManager.instance.Play_Gemini(playerController.VFX_StartPositionTransforms, synergies[0]); };
        synergies[1].attackAction = () => { WeaponManager.instance.Play_IronSlugger(playerController.transform, playerController.VFX_StartPositionTransforms[0], synergies[1]); };
        synergies[2].attackAction = () => { WeaponManager.instance.Play_Arachne(playerController.transform, playerController.VFX_StartPositionTransforms, synergies[2]); };
        synergies[3].attackAction = () => { WeaponManager.instance.Play_AbsoluteRealm(playerController.transform, synergies[3]); };
        synergies[4].attackAction = () => { WeaponManager.instance.Play_HighEnergyLump(playerController.transform, synergies[4]); };
        synergies[5].attackAction = () => { WeaponManager.instance.Play_Spectrometer(playerController.transform, synergies[5]); };
        synergies[6].attackAction = () => { WeaponManager.instance.Play_Rumble(playerController.transform, synergies[6]); };
        synergies[7].attackAction = () => { WeaponManager.instance.Play_MiniBlackHole(playerController.transform, synergies[7]); };
        synergies[8].attackAction = () => { WeaponManager.instance.Play_DroneX(playerController.transform, synergies[8]); };
        synergies[9].attackAction = () => { WeaponManager.instance.Play_DroneY(playerController.transform, synergies[9]); };

        // Stop actions are the counterpart of the attack actions, one per synergy index.
        synergies[0].stopAction = () => { WeaponManager.instance.Stop_Gemini(); };
        synergies[1].stopAction = () => { WeaponManager.instance.Stop_IronSlugger(); };
        synergies[2].stopAction = () => { WeaponManager.instance.Stop_Arachne(); };
        synergies[3].stopAction = () => { WeaponManager.instance.Stop_AbsoluteRealm(); };
        synergies[4].stopAction = () => { WeaponManager.instance.Stop_HighEnergyLump(); };
        synergies[5].stopAction = () => { WeaponManager.instance.Stop_Spectrometer(); };
        synergies[6].stopAction = () => { WeaponManager.instance.Stop_Rumble(); };
        synergies[7].stopAction = () => { WeaponManager.instance.Stop_MiniBlackHole(); };
        synergies[8].stopAction = () => { WeaponManager.instance.Stop_DroneX(); };
        synergies[9].stopAction = () => { WeaponManager.instance.Stop_DroneY(); };

        // 무기(정보 입력 -> 스프라이트 불러오기) -> 액션 초기화 -> 시너지 연결
        progress = 0.12f;
        // Weapon i is built with synergies[i], so weapon and synergy indexes must stay aligned.
        // The string after the numeric lists is a part code that can be looked up with
        // GetPartIndex.
        weapons = new Weapon[]{
            new Weapon(0, "듀얼건", "gun", "브리지트가 전방을 향해 총알을 빠르게 난사합니다.",
            GetSprite(weaponSprites, "Weapon0_Dualgun"), 10, 1, new List<float>{ 0, 1, 0.9f, 0.8f, 0.7f, 0.6f },
            5, new List<object>{0,10,10,20,20,30}, "sandevistan", synergies[0]),
            new Weapon(1, "배트", "bat", "배트가이가 배트를 크게 휘둘러 주변 적에게 피해를 입힙니다.",
            GetSprite(weaponSprites, "Weapon1_Bat"), 10, 1, new List<float>{ 0, 1, 1, 1, 1, 1 }, 5,
            new List<object>{0,0,0,0,0,0}, "electroMagnet", synergies[1]),
            new Weapon(2, "레이저 집게", "laser", "벨라트릭스가 집게발을 이용해 레이저를 발사합니다.",
            GetSprite(weaponSprites, "Weapon2_LaserLeg"), 10, 1, new List<float>{ 0, 4, 3.75f, 3.5f, 3.25f, 3 }, 5,
            new List<object>{0,0,0,0,0,0}, "uraniumBattery", synergies[2]),
            new Weapon(3, "둔화 플라스마", "slowPlasma", "캐릭터를 중심으로 <N>m 내에 적을 둔화시키는 영역 생성",
            GetSprite(weaponSprites, "Weapon3_SlowPlasma"), 5, 5, new List<float>{ 0, 2, 2, 2, 2, 2 }, 5,
            new List<object>{0,1f,2f,3f,4f,5f}, "plasmaProtector", synergies[3]),
            new Weapon(4, "에너지 구체", "energySphere", "적과 부딪히거나, 발사 후 3초가 지나면 폭발하는 투사체를 직선으로 발사",
            GetSprite(weaponSprites, "Weapon4_EnergySphere"), 25, 1, new List<float>{ 0, 10, 10, 10, 10, 10 }, 5,
            new List<object>{0,0,0,0,0,0}, "uraniumBattery", synergies[4]),
            new Weapon(5, "광선 포격기", "laserBeam", "적을 <N>회 관통하는 투사체를 십자(+) 방향으로 발사",
            GetSprite(weaponSprites, "Weapon5_LaserBeam"), 20, 1, new List<float>{ 0, 1, 1, 1, 1, 1 }, 5,
            new List<object>{ 0, 3, 4, 5, 6, 7 }, "shadowTracker", synergies[5]),
            new Weapon(6, "지진 발생기", "earthquaker", "무작위 적을 추적하며 크기가 4회까지 증가하는 충격파 발사",
            GetSprite(weaponSprites, "Weapon6_Earthquaker"), 15, 1, new List<float>{ 0, 5, 5, 5, 5, 5 }, 5,
            new List<object>{0,4,4,4,4,4}, "reactiveArmor", synergies[6]),
            new Weapon(7, "중력자 대포", "gravityCannon", "<N>초 동안 주변 적을 끌어당기고 폭발하는 투사체 발사",
            GetSprite(weaponSprites, "Weapon7_GravityCannon"), 10, 4, new List<float>{ 0, 9, 8, 7, 6, 5 }, 5,
            new List<object>{0,3,4,5,6,7}, "sandevistan", synergies[7]),
            new Weapon(8, "드론 : 이스시", "droneA", "캐릭터 주변을 시계방향으로 회전하며 유도탄을 <N>회 발사하는 드론",
            GetSprite(weaponSprites, "Weapon8_DroneA"), 10, 4.5f, new List<float>{ 0, 3, 3, 3, 3, 3 }, 5,
            new List<object>{0,10,12,14,16,18}, "nanoBot", synergies[8]),
            new Weapon(9, "드론 : 디나시", "droneB", "캐릭터 주변을 반시계방향으로 회전하며 폭탄을 <N>초마다 투하하는 드론",
            GetSprite(weaponSprites, "Weapon9_DroneB"), 20, 1, new List<float>{ 0, 17, 17, 17, 17, 17 }, 5,
            new List<object>{0,18,16,14,12,10}, "nanoBot", synergies[9])
        };
        // The three character weapons start at level 1 so that a fresh catalogue already has them
        // equipped. ResetData later overrides these levels from the character levels.
        weapons[0].cntLevel = 1;
        weapons[1].cntLevel = 1;
        weapons[2].cntLevel = 1;

        // Each action passes its own weapon entry, so stat changes made during a run, and undone
        // by ResetData, reach WeaponManager through that entry.
        weapons[0].attackAction = () => { WeaponManager.instance.Play_Gun(playerController.VFX_StartPositionTransforms, weapons[0]); };
        weapons[1].attackAction = () => { WeaponManager.instance.Play_Bat(playerController.transform, playerController.VFX_StartPositionTransforms[0], weapons[1]); };
        weapons[2].attackAction = () => { WeaponManager.instance.Play_Laser(playerController.transform, playerController.VFX_StartPositionTransforms, weapons[2]); };
        weapons[3].attackAction = () => { WeaponManager.instance.Play_SlowPlasma(playerController.transform, weapons[3]); };
        weapons[4].attackAction = () => { WeaponManager.instance.Play_EnergySphere(playerController.transform, weapons[4]); };
        weapons[5].attackAction = () => { WeaponManager.instance.Play_LaserBeam(playerController.transform, weapons[5]); };
        weapons[6].attackAction = () => { WeaponManager.instance.Play_Earthquaker(playerController.transform, weapons[6]); };
        weapons[7].attackAction = () => { WeaponManager.instance.Play_GravityCannon(playerController.transform, weapons[7]); };
        weapons[8].attackAction = () => { WeaponManager.instance.Play_DroneA(playerController.transform, weapons[8]); };
        weapons[9].attackAction = () => { WeaponManager.instance.Play_DroneB(playerController.transform, weapons[9]); };

        weapons[0].stopAction = () => { WeaponManager.instance.Stop_Gun(); };
        weapons[1].stopAction = () => { WeaponManager.instance.Stop_Bat(); };
        weapons[2].stopAction = () => { WeaponManager.instance.Stop_Laser(); };
        weapons[3].stopAction = () => { WeaponManager.instance.Stop_SlowPlasma(); };
        weapons[4].stopAction = () => { WeaponManager.instance.Stop_EnergySphere(); };
        weapons[5].stopAction = () => { WeaponManager.instance.Stop_LaserBeam(); };
        weapons[6].stopAction = () => { WeaponManager.instance.Stop_Earthquaker(); };
        weapons[7].stopAction = () => { WeaponManager.instance.Stop_GravityCannon(); };
        weapons[8].stopAction = () => { WeaponManager.instance.Stop_DroneA(); };
        weapons[9].stopAction = () => { WeaponManager.instance.Stop_DroneB(); };
        // Links each synergy back to the weapon it upgrades, completing the pairing set up by the
        // weapons array.
        progress = 0.25f;
        for (int i = 0; i < synergies.Length; i++) {
            synergies[i].weapon = weapons[i];
        }

        // 스킬(정보 입력 -> 스프라이트 불러오기) -> 액션 초기화
        progress = 0.37f;
        // Skill i belongs to character i. Each skill gets a start action and an end action, and
        // the end action must undo what the start action applied.
        skills = new Skill[] {
            new Skill("긴급 기동", "리지가 잠시동안 제트팩을 과부하시켜 모든 공격을 회피하며 빠르게 이동합니다. 3분 쿨다운", 
                GetSprite(character_Skill_Icons, "CharSkill_Brighid"), 10, 180, () => {
                    // Invincibility and a 1.5 speed multiplier are registered under the key
                    // "Skill". RemoveExtraStat in the end action uses the same key, so only this
                    // bonus is taken off.
                    playerController.isInvincible = true;
                    playerController.AddExtraStat(PlayerController.ExtraStat.MovementSpeed_Multipler, "Skill", 1.5f);
                }, () => {
                    playerController.RemoveExtraStat(PlayerController.ExtraStat.MovementSpeed_Multipler, "Skill");
                    playerController.isInvincible = false;
                }),
            new Skill("역전 홈런", "이현이 잠시동안 에너지를 집중시켜 주위 적을 쉬지 않고 빠르게 쳐냅니다. 3분 쿨다운", 
                GetSprite(character_Skill_Icons, "CharSkill_Yi-Hyun"), 20, 180, () => {
                    // Writes 0.5 into every default cooldown of the current character's weapon and
                    // into its synergy's default cooldown, then has the player controller
                    // recompute stats. The end action writes 1.0 into the same slots and
                    // recomputes again.
                    for(int i = 0; i < playerController.cntCharacter.defaultWeapon.cooldownList.Count; i++) {
                        playerController.cntCharacter.defaultWeapon.defaultCooldownList[i] = 0.5f;
                    }
                    playerController.cntCharacter.defaultWeapon.synergy.defaultCooldown = 0.5f;
                    playerController.UpdateExtraStat();
                }, () => {
                    for(int i = 0; i < playerController.cntCharacter.defaultWeapon.cooldownList.Count; i++) {
                        playerController.cntCharacter.defaultWeapon.defaultCooldownList[i] = 1.0f;
                    }
                    playerController.cntCharacter.defaultWeapon.synergy.defaultCooldown = 1.0f;
                    playerController.UpdateExtraStat();
                }),
            new Skill("거미 여왕", "벨라가 레이저를 그물망 삼아 화면 내의 적을 모두 속박하고 지속대미지를 줍니다. 3분 쿨다운", 
                GetSprite(character_Skill_Icons, "CharSkill_Bellatrix"), 20, 180, () => {

                    // Looks up the Enemies object by name each time the skill fires. Only children
                    // whose CapsuleCollider bounds fall inside the main camera's view frustum are
                    // affected.
                    Transform enemies = GameObject.Find("Enemies").transform;
                    Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
                    for(int i = 0; i < enemies.childCount; i++) {
                        if(GeometryUtility.TestPlanesAABB(planes, enemies.GetChild(i).GetComponent<CapsuleCollider>().bounds)) {
                            EnemyController enemyController = enemies.GetChild(i).GetComponent<EnemyController>();
                            enemyController.isBinded = true;
                            // Refers to skills[2] inside the array that is still being built. This
                            // works because the lambda runs only after the assignment has
                            // finished.
                            enemyController.AddMovementSpeedEffect(0.25f, skills[2].duration);
                            enemyController.AddDamageOverTimeEffect(1, skills[2].duration);
                        }
                    }

                }, () => {
                }),
        };

        // 캐릭터(정보 입력 -> 스프라이트 불러오기) -> 액션 초기화 -> 무기 연결
        progress = 0.5f;
        // Character i receives weapons[i] and skills[i], and its description text ends with its
        // weapon's info string. These indexes must match the order ResetData assumes.
        characters = new Character[] {
            new Character(0, "Brighid", "본명> 모리안 레이번 (Morrighan Rayborn)\r\n주무기>" + weapons[0].info, 300, 5, 6f, 6, new List<int>{ 0, 100, 200, 400, 800, 1600 },
            weapons[0], skills[0], 
            GetSprite(characterSelection_Button_Illusts, "CharSelection_Button_Brighid"),
            GetSprite(characterSelection_Info_Illusts, "CharSelection_Info_Brighid"),
            GetSprite(manage_Standing_Illusts, "Manage_Standing_Brighid"),
            GetSprite(manage_Button_Illusts, "Manage_Button_Brighid"),
            GetSprite(manage_Weapon_Icons, "Manage_Weapon_Icon_Brighid"),
            GetSprite(screenSettings_Standing_Illusts, "ScreenSettings_Standing_Brighid"),
            GetSprite(screenSettings_Button_Illusts, "ScreenSettings_Button_Brighid"),
            GetSprite(screenSettings_Background_Illusts, "Brighid's_Theme")),
            new Character(1, "BatGuy", "본명> 설이현 (Seol Yi-Hyun)\r\n주무기>" + weapons[1].info, 200, 10, 5f, 6, new List<int>{0, 100, 200, 400, 800, 1600},
            weapons[1], skills[1],
            GetSprite(characterSelection_Button_Illusts, "CharSelection_Button_BatGuy"),
            GetSprite(characterSelection_Info_Illusts, "CharSelection_Info_Batguy"),
            GetSprite(manage_Standing_Illusts, "Manage_Standing_BatGuy"),
            GetSprite(manage_Button_Illusts, "Manage_Button_Yi-Hyun"),
            GetSprite(manage_Weapon_Icons, "Manage_Weapon_Icon_Yi-Hyun"),
            GetSprite(screenSettings_Standing_Illusts, "ScreenSettings_Standing_Yi-Hyun"),
            GetSprite(screenSettings_Button_Illusts, "ScreenSettings_Button_Batguy"),
            GetSprite(screenSettings_Background_Illusts, "Batguy's_Theme")),
            new Character(2, "Bellatrix", "본명> 칼리아 라첸 (Callia Rachne)\r\n주무기>" + weapons[2].info, 300, 10, 4.5f, 6, new List<int>{0, 100, 200, 400, 800, 1600},
            weapons[2], skills[2], 
            GetSprite(characterSelection_Button_Illusts, "CharSelection_Button_Bellatrix"),
            GetSprite(characterSelection_Info_Illusts, "CharSelection_Info_Bellatrix"),
            GetSprite(manage_Standing_Illusts, "Manage_Standing_Bellatrix"),
            GetSprite(manage_Button_Illusts, "Manage_Button_Bellatrix"),
            GetSprite(manage_Weapon_Icons, "Manage_Weapon_Icon_Bellatrix"),
            GetSprite(screenSettings_Standing_Illusts, "ScreenSettings_Standing_Bellatrix"),
            GetSprite(screenSettings_Button_Illusts, "ScreenSettings_Button_Bellatrix"),
            GetSprite(screenSettings_Background_Illusts, "Bellatrix's_Theme"))
        };

        // 파츠(정보 입력 -> 스프라이트 불러오기) -> 액션 초기화
        progress = 0.62f;
        // Each ability list holds one value per level from 0 to 5, read by the part's current
        // level. Most lists start at 0 so that an unleveled part adds nothing, but the cooldown
        // multiplier starts at 1.0 and falls toward 0.5.
        parts = new Part[] {
            new Part(0, "플라스마 보호막", "plasmaProtector", "추가 체력 <N%>% 획득",
            GetSprite(partSprites, "Part0_PlasmaProtector"), 5, new List<PartAbility>{
                new PartAbility(PlayerController.ExtraStat.MaxHP_Multipler, new List<float>{ 0, 0.2f, 0.4f, 0.6f, 0.8f, 1.0f })
            }),
            new Part(1, "우라늄 배터리", "uraniumBattery", "모든 무기의 지속시간 <N%>% 증가",
            GetSprite(partSprites, "Part1_UraniumBattery"), 5, new List<PartAbility>{
                new PartAbility(PlayerController.ExtraStat.AllWeaponDuration_Multipler, new List<float>{ 0, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f })
            }),
            new Part(2, "그림자 추적기", "shadowTracker", "모든 무기가 적에게 주는 피해 <N%>% 증가",
            GetSprite(partSprites, "Part2_ShadowTracker"), 5, new List<PartAbility>{
                new PartAbility(PlayerController.ExtraStat.AllWeaponDamage_Multipler, new List<float>{ 0, 0.05f, 0.1f, 0.15f, 0.2f, 0.25f })
            }),
            new Part(3, "반응형 갑옷", "reactiveArmor", "적에게 받는 피해 <N%>% 감소",
            GetSprite(partSprites, "Part3_ReactiveAmor"), 5, new List<PartAbility>{
                new PartAbility(PlayerController.ExtraStat.DamageReductionFactor, new List<float>{ 0, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f })
            }),
            new Part(4, "산데비스탄", "sandevistan", "이동속도 <N0%>% 증가 및 쿨타임 <N1%>% 감소",
            GetSprite(partSprites, "Part4_Sandevistan"), 5, new List<PartAbility>{
                new PartAbility(PlayerController.ExtraStat.MovementSpeed_Multipler, new List<float>{ 0, 0.05f, 0.1f, 0.15f, 0.2f, 0.25f }),
                new PartAbility(PlayerController.ExtraStat.AllWeaponCooldown_Multipler, new List<float>{ 1.0f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f })
            }),
            new Part(5, "생체나노봇", "nanoBot", "10초간 피해를 입지 않으면 3초마다 <N%>%의 체력 회복",
            GetSprite(partSprites, "Part5_NanoBot"), 5, new List<PartAbility>{
                new PartAbility(PlayerController.ExtraStat.HpRecoveryFactor, new List<float>{ 0, 0.01f, 0.02f, 0.03f, 0.04f, 0.05f })
            }),
            new Part(6, "데이터 칩", "dataChips", "경험치 획득량 <N%>% 증가",
            GetSprite(partSprites, "Part6_DataChips"), 5, new List<PartAbility>{
                new PartAbility(PlayerController.ExtraStat.ExpGainMultipler, new List<float>{ 0, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f })
            }),
            new Part(7, "초전도 전자석", "electroMagnet", "캐릭터 주변의 경험치 및 아이템의 획득 범위 <N>m 증가",
            GetSprite(partSprites, "Part7_ElectroMagnet"), 5, new List<PartAbility>{
                new PartAbility(PlayerController.ExtraStat.ItemCollectRadius, new List<float>{ 0, 1, 2, 3, 4, 5 })
            }),
        };

        progress = 0.75f;
        // j copies i because the closure would otherwise share the single loop variable. After the
        // loop that variable equals parts.Length, which would make every action index past the
        // end.
        for (int i = 0; i < parts.Length; i++) {
            int j = i;
            parts[i].onEquipAction = () => {
                for(int k = 0; k < parts[j].abilities.Count; k++) {
                    // Each ability is registered under the part's code at the part's current
                    // level. For example, the speed-and-cooldown part at level 2 adds 0.1 movement
                    // speed and a 0.8 cooldown multiplier.
                    playerController.AddExtraStat(parts[j].abilities[k].extraStat, parts[j].code, parts[j].abilities[k].abilityValues[parts[j].cntLevel]);
                }
            };
        }
        
        // 드랍 아이템(정보 입력 -> 스프라이트 불러오기) -> 액션 초기화
        progress = 0.87f;
        // Pickup effects applied directly to the player. The health pickup restores 30 percent of
        // max HP, rounded, so a maxHP of 300 gives 90.
        dropItems = new DropItem[] {
            new DropItem(0, "기계부품A", "exp1", () => { playerController.cntExp += 3; }),
            new DropItem(1, "기계부품B", "exp2", () => { playerController.cntExp += 6; }),
            new DropItem(2, "기계부품C", "exp3", () => { playerController.cntExp += 15; }),
            new DropItem(3, "기계부품D", "exp4", () => { playerController.cntExp += 30; }),
            new DropItem(4, "각성제", "stimpack", () => { playerController.cntHP += Mathf.RoundToInt(playerController.maxHP * 0.3f); }),
            new DropItem(5, "코인", "coin", () => { inGameCoin += 50; }),
            new DropItem(6, "자석", "Magnet", () => { playerController.Magnet_Coroutine = playerController.StartCoroutine(playerController.Magnet()); }),
        };

        // 기타아이템(정보 입력 -> 스프라이트 불러오기) -> 액션 초기화
        progress = 0.95f;
        // Both entries are constructed with id 0. The coin reward goes through inGameCoin, so it
        // also raises the persistent coin total by 100.
        upgradeItems = new UpgradeItem[] {
            new UpgradeItem(0, "코인", "100 코인 획득", GetSprite(otherItemSprites, "icon-Coin"), () => { inGameCoin += 100; }),
            new UpgradeItem(0, "체력 회복", "체력 10% 회복", GetSprite(otherItemSprites, "Status_icon-HP"), () => { playerController.cntHP += Mathf.RoundToInt(playerController.maxHP * 0.1f); })
        };
        
        // Marks loading as complete before the single yield, which only ends the coroutine on the
        // next frame.
        progress = 1f;
        yield return null;
    }
}
