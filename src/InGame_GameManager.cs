/*
 * Runs one play session: Init_InGame loads the map, spawns and configures the player, and starts
 * the default weapon and the one-second clock. The playTimeSecond setter pushes each tick to the
 * timer text, the tutorial cutoff and a developer slider, and EnemySpawnManager reads
 * playTimeSecond every frame to pick its phase. Update pauses the game through Time.timeScale
 * whenever a UI input handler is active, and redraws a developer stats panel. LevelUp opens the
 * upgrade panel, and GameOver stops input, spawning, the clock and all weapons before either
 * playing a tutorial line or returning to MainScene.
 */
using System.Collections;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InGame_GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later instance leaves it unchanged and does nothing else.
    /// </summary>
    public static InGame_GameManager instance;

    [NonSerialized]
    public PlayerController playerController;

    [SerializeField] private MapController mapController;
    [SerializeField] private UI_InGameController UI_inGameController;

    [SerializeField] private EnemySpawnManager enemySpawnManager;

    private float _playTimeSecond;
    public float playTimeSecond
    {
        get
        {
            return _playTimeSecond;
        }
        set
        {
            _playTimeSecond = value;

            // Formats the time as mm:ss, e.g. 125 s gives 02:05.
            int min = (int)(_playTimeSecond / 60);
            int second = (int)(_playTimeSecond % 60);
            UI_inGameController.text_PlayTime.text = min.ToString("D2") + ":" + second.ToString("D2");

            // During the first game, reaching 60 s ends the tutorial once: the flag is cleared,
            // every weapon and synergy in the slots is stopped, and a tutorial dialogue starts.
            if (DataManager.instance.isFirstGame && _playTimeSecond >= 60)
            {
                DataManager.instance.isFirstGame = false;

                foreach (var item in DataManager.instance.weaponSlots)
                {
                    if (item is Weapon)
                    {
                        ((Weapon)item).stopAction?.Invoke();
                    }
                    else if (item is Synergy)
                    {
                        ((Synergy)item).stopAction?.Invoke();
                    }
                }

                DialogueManager.instance.PlayDialogue("GM", "tutorial_1minOrMore");
            }

            Slider_Develop_TimeScale.value = _playTimeSecond;
        }
    }

    [SerializeField] private TMP_Text text_developPanel;

    [SerializeField] private Slider Slider_Develop_TimeScale;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            return;
        }
    }

    private void Update()
    {
        // A non-null UI handler means a menu owns input, so time is frozen; this also halts
        // CountTime and the spawn waits, which run on scaled time.
        if (InputManager.instance.currentUI_InputHander == null)
        {
            if (Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }
        }
        else
        {
            if (Time.timeScale != 0)
            {
                Time.timeScale = 0;
            }
        }

        // Rebuilt every frame for the developer panel from the player's stats and the coin count.
        StringBuilder stringBuilder = new StringBuilder();

        stringBuilder.AppendLine(string.Format("최대 HP: {0}", playerController.maxHP));
        stringBuilder.AppendLine(string.Format("현재 HP: {0}", playerController.cntHP));
        stringBuilder.AppendLine(string.Format("이동속도: {0}", playerController.movementSpeed));
        stringBuilder.AppendLine(string.Format("모든 무기 지속시간 배율: {0}", playerController.allWeaponDuration_Multipler));
        stringBuilder.AppendLine(string.Format("모든 무기 데미지 배율: {0}", playerController.allWeaponDamage_Multipler));
        stringBuilder.AppendLine(string.Format("모든 무기 쿨타임 배율: {0}", playerController.allWeaponCooldown_Multipler));
        stringBuilder.AppendLine(string.Format("경험치 배율: {0}", playerController.expGainMultipler));
        stringBuilder.AppendLine(string.Format("현재 레벨: {0}", playerController.level));
        stringBuilder.AppendLine(string.Format("최대 EXP: {0}", playerController.maxExp));
        stringBuilder.AppendLine(string.Format("현재 EXP: {0}", playerController.cntExp));
        stringBuilder.AppendLine(string.Format("피해 감소율: {0}", playerController.damageReductionFactor));
        stringBuilder.AppendLine(string.Format("HP 회복 계수: {0}", playerController.hpRecoveryFactor));
        stringBuilder.AppendLine(string.Format("아이템 수집 범위: {0}m", playerController.itemCollector.collectRadius));
        stringBuilder.AppendLine(string.Format("골드: {0}", DataManager.instance.coin));

        text_developPanel.text = stringBuilder.ToString();
    }

    public void Init_InGame()
    {
        // The map is loaded before the ground raycast so the spawn point can land on it.
        mapController.LoadMap(DataManager.instance.seletedMap);

        Vector3 playerSpawnPoint = Vector3.zero;
        switch (DataManager.instance.seletedMap)
        {
            case MapController.MapName.ST_Tutorial:
                playerSpawnPoint = Vector3.zero;
                break;
            case MapController.MapName.ST_1:
                playerSpawnPoint = new Vector3(50f, 0f, 50f);
                break;
            case MapController.MapName.ST_2:
                playerSpawnPoint = Vector3.zero;
                break;
            case MapController.MapName.ST_3:
                playerSpawnPoint = Vector3.zero;
                break;
        }

        // Casts from 50 units above the spawn point; if nothing on Ground is hit within 100 units,
        // hit stays default and the player appears at the origin.
        Physics.Raycast(playerSpawnPoint + Vector3.up * 50f, Vector3.down, out RaycastHit hit, 100f, LayerMask.GetMask("Ground"));
        GameObject newPlayer = Instantiate(DataManager.instance.playerPrefabs[DataManager.instance.seletedCharacter.id], hit.point, Quaternion.identity);
        // The camera controller finds the player by this name.
        newPlayer.name = "Player";
        playerController = newPlayer.GetComponent<PlayerController>();
        playerController.cntCharacter = DataManager.instance.seletedCharacter;
        playerController.maxHP = playerController.cntCharacter.maxHP;
        playerController.cntHP = playerController.cntCharacter.maxHP;
        playerController.movementSpeed = playerController.cntCharacter.movementSpeed;

        DataManager.instance.Init_InGame();
        WeaponManager.instance.Init_InGame();

        InputManager.instance.Init();
        AudioManager.instance.PlayBGM(AudioManager.BGM_List.Fight_Theme);

        // The default weapon is added to the slots either as its synergy or as itself, and its
        // attack action is started.
        if (playerController.cntCharacter.defaultWeapon.isSynergy)
        {
            DataManager.instance.weaponSlots.Add(playerController.cntCharacter.defaultWeapon.synergy);
            playerController.cntCharacter.defaultWeapon.synergy.attackAction?.Invoke();
        }
        else
        {
            DataManager.instance.weaponSlots.Add(playerController.cntCharacter.defaultWeapon);
            playerController.cntCharacter.defaultWeapon.attackAction?.Invoke();
        }

        UI_inGameController.skill_Icon.sprite = playerController.cntCharacter.skill.icon;

        UI_inGameController.UpdateItemSlots();

        // The handle is kept so GameOver can stop the clock.
        CountTime_Coroutine = StartCoroutine(CountTime());
    }

    public void Slider_Develop_TimeScaleChanged()
    {
        playTimeSecond = Slider_Develop_TimeScale.value;

        Slider_Develop_TimeScale.transform.Find("Text (TMP)").GetComponent<TMP_Text>().text = string.Format("시간 설정(초): {0}초", Slider_Develop_TimeScale.value);
    }

    public void LevelUp(int levelUpCount)
    {
        // Level-ups that arrive while any UI holds input are dropped, not queued.
        if (InputManager.instance.currentUI_InputHander != null)
        {
            return;
        }

        // The upgrade count is set before the panel is activated.
        UI_inGameController.UI_Upgrade.GetComponent<UI_UpgradeController>().upgradeCount = levelUpCount;
        UI_inGameController.UI_Upgrade.SetActive(true);
    }

    public void GameOver()
    {
        // Read before the flag is cleared below, so the branch at the end still knows this was the
        // first game.
        bool isFirstGame = DataManager.instance.isFirstGame;
        InputManager.instance.playerDir = Vector3.zero;
        InputManager.instance.playerInputHandler = null;
        InputManager.instance.currentUI_InputHander = null;

        if (DataManager.instance.isFirstGame)
        {
            DataManager.instance.isFirstGame = false;
        }

        // Clearing inGameStarted ends the spawn manager's coroutine loops at their next check.
        if (DataManager.instance.inGameStarted)
        {
            DataManager.instance.inGameStarted = false;
        }

        if (CountTime_Coroutine != null)
        {
            StopCoroutine(CountTime_Coroutine);
        }

        foreach (var item in DataManager.instance.weaponSlots)
        {
            if (item is Weapon)
            {
                ((Weapon)item).stopAction?.Invoke();
            }
            else if (item is Synergy)
            {
                ((Synergy)item).stopAction?.Invoke();
            }
        }

        if (isFirstGame)
        {
            // A first game that ends under 60 s plays a tutorial dialogue instead of loading
            // MainScene; the scene load runs as a coroutine on SceneLoadManager.
            if (playTimeSecond < 60)
            {
                DataManager.instance.isFirstGame = false;
                DialogueManager.instance.PlayDialogue("GM", "tutorial_lessThan1Min");
            }
        }
        else
        {
            SceneLoadManager.instance.StartCoroutine(SceneLoadManager.instance.LoadSceneAndFadeOut("MainScene"));
        }
    }

    public Coroutine CountTime_Coroutine;

    /// <summary>
    /// Adds one second to playTimeSecond each time a second of scaled time has built up, keeping
    /// the remainder: frames of 0.6 and 0.6 give 1.2, one tick and 0.2 carried. It stops at 600,
    /// the boss threshold.
    /// </summary>
    private IEnumerator CountTime()
    {
        float deltaTime = 0f;
        while (playTimeSecond < 600)
        {
            deltaTime += Time.deltaTime;
            if (deltaTime >= 1)
            {
                deltaTime--;
                playTimeSecond++;
            }

            yield return null;
        }
    }
}
