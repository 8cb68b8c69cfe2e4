// Stand-in for the game's scene files (TitleScene, MainScene, InGameScene), which the engine's player
// would load: every object, Find path, tag, layer and inspector field that the scripts use. Art and
// sound are blank placeholders under the names the scripts ask for.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the game's three scenes in code and registers each builder with the engine under its
/// scene name. Every object is named, tagged and laid out as the scripts expect, and each inspector
/// field is filled by name through Set. Title creates the DontDestroyObjects root with the data,
/// audio, input, weapon, scene-load and dialogue managers, plus the fade and dialogue canvases and
/// the EventSystem, and hands that root to Title_GameManager. MainMenu and InGame build only their
/// own objects and depend on those managers already existing, so the game has to start in
/// TitleScene. In InGame, for example, the settings sliders read their starting volumes from
/// AudioManager.instance.
/// </summary>
static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("TitleScene", Title);
        Engine.RegisterScene("MainScene", MainMenu);
        Engine.RegisterScene("InGameScene", InGame);
    }

    static Camera MainCamera() => Obj("Main Camera", null, 0, 10, -10).Tagged("MainCamera").Add<Camera>();

    static Image FullScreen(string name, Transform parent) => Image(name, parent, 0, 0, Screen.width, Screen.height);

    // ---- TitleScene, with the managers that it keeps for the whole game ----

    static void Title()
    {
        GameObject persistent = Persistent();
        Canvas canvas = Canvas("Canvas");
        Image background = Image("Background", canvas.transform, 0, 0, Screen.width, Screen.height, false);
        background.sprite = new Sprite("Title1");
        GameObject loadingBar = UI("LoadingBar", canvas.transform, 0, -400, 800, 40);
        Image gauge = Gauge("Gauge", loadingBar.transform, 0f, 0, 0, 800, 40);
        TMP_Text percent = Text("Text_Percent", loadingBar.transform, "0%", 0, 40);
        GameObject pressAnyKey = Text("Text_PressAnyKey", canvas.transform, "Press Any Key", 0, -400).gameObject.Inactive();
        MainCamera();
        AudioSource breakGlass = Obj("BreakGlass").Source(new AudioClip("BreakGlass", 1.5f));
        Obj("Title_GameManager").Add<Title_GameManager>().Set("dontDestoryObjects", persistent).Set("loadingBar", loadingBar)
            .Set("loadingGauge", gauge).Set("text_PressAnyKey", pressAnyKey).Set("text_loadPercent", percent)
            .Set("background", background).Set("title2", new Sprite("Title2")).Set("breakGlass", breakGlass);
    }

    static GameObject Persistent()
    {
        GameObject root = Obj("DontDestroyObjects");

        DataManager data = Obj("DataManager", root.transform).Add<DataManager>();
        data.isFirstGame = true;
        data.playerPrefabs.AddRange(Prefabs.Players);
        data.Set("character_Skill_Icons", Sprites("CharSkill_Brighid", "CharSkill_Yi-Hyun", "CharSkill_Bellatrix"))
            .Set("characterSelection_Button_Illusts", Sprites("CharSelection_Button_Brighid", "CharSelection_Button_BatGuy", "CharSelection_Button_Bellatrix"))
            .Set("characterSelection_Info_Illusts", Sprites("CharSelection_Info_Brighid", "CharSelection_Info_Batguy", "CharSelection_Info_Bellatrix"))
            .Set("manage_Button_Illusts", Sprites("Manage_Button_Brighid", "Manage_Button_Yi-Hyun", "Manage_Button_Bellatrix"))
            .Set("manage_Standing_Illusts", Sprites("Manage_Standing_Brighid", "Manage_Standing_BatGuy", "Manage_Standing_Bellatrix"))
            .Set("manage_Weapon_Icons", Sprites("Manage_Weapon_Icon_Brighid", "Manage_Weapon_Icon_Yi-Hyun", "Manage_Weapon_Icon_Bellatrix"))
            .Set("screenSettings_Standing_Illusts", Sprites("ScreenSettings_Standing_Brighid", "ScreenSettings_Standing_Yi-Hyun", "ScreenSettings_Standing_Bellatrix"))
            .Set("screenSettings_Button_Illusts", Sprites("ScreenSettings_Button_Brighid", "ScreenSettings_Button_Batguy", "ScreenSettings_Button_Bellatrix"))
            .Set("screenSettings_Background_Illusts", Sprites("Brighid's_Theme", "Batguy's_Theme", "Bellatrix's_Theme"))
            .Set("weaponSprites", Sprites("Weapon0_Dualgun", "Weapon1_Bat", "Weapon2_LaserLeg", "Weapon3_SlowPlasma", "Weapon4_EnergySphere",
                "Weapon5_LaserBeam", "Weapon6_Earthquaker", "Weapon7_GravityCannon", "Weapon8_DroneA", "Weapon9_DroneB"))
            .Set("synergySprites", Sprites("Synergy0_Gemini", "Synergy1_IronSluger", "Synergy2_Arachne", "Synergy3_Absoluteream", "Synergy4_Highenergylump",
                "Synergy5_Blender", "Synergy6_Rumble", "Synergy7_MiniBlackHole", "Synergy8_DroneX", "Synergy9_DroneY"))
            .Set("partSprites", Sprites("Part0_PlasmaProtector", "Part1_UraniumBattery", "Part2_ShadowTracker", "Part3_ReactiveAmor",
                "Part4_Sandevistan", "Part5_NanoBot", "Part6_DataChips", "Part7_ElectroMagnet"))
            .Set("otherItemSprites", Sprites("icon-Coin", "Status_icon-HP"));

        GameObject audio = Obj("AudioManager", root.transform);
        var sfx = new AudioSource[8];
        for (int i = 0; i < sfx.Length; i++) sfx[i] = Obj("GameSFX" + i, audio.transform).Source();
        audio.Add<AudioManager>().Set("BGM", Obj("BGM", audio.transform).Source(loop: true)).Set("GameSFXs", sfx)
            .Set("ButtonSFX", Obj("ButtonSFX", audio.transform).Source())
            .Set("BGMClips", Clips(120f, "Fight_Theme", "Boss_Theme"))
            .Set("GameSFXClips", Clips(0.5f, Enum.GetNames(typeof(AudioManager.GameSFX_List))))
            .Set("ButtonSFXClips", Clips(0.2f, "Button_Click"));

        Obj("InputManager", root.transform).Add<InputManager>().Set("VFX_Click", Prefabs.VFX_Click);
        WeaponManager weaponManager = Obj("WeaponManager", root.transform).Add<WeaponManager>();
        foreach (var field in Prefabs.WeaponFields) weaponManager.Set(field.Key, field.Value);

        Canvas fadeCanvas = Canvas("FadeCanvas", 100);
        fadeCanvas.transform.SetParent(root.transform, false);
        Image fade = FullScreen("FadeScreen", fadeCanvas.transform);
        fade.color = new Color(0f, 0f, 0f, 0f);
        fade.raycastTarget = false;
        Obj("SceneLoadManager", root.transform).Add<SceneLoadManager>().Set("fadeScreen", fade).Set("fadeSecond", 0.5f);

        Canvas dialogueCanvas = Canvas("DialogueCanvas", 50);
        dialogueCanvas.transform.SetParent(root.transform, false);
        GameObject panel = Image("Panel_Dialogue", dialogueCanvas.transform, 0, -350, 1600, 300).gameObject.Inactive();
        string lines = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Dialogues.txt"));
        Obj("DialogueManager", root.transform).Add<DialogueManager>().Set("dialogueData", new TextAsset(lines)).Set("panel_Dialogue", panel)
            .Set("text_Speaker", Text("Text_Speaker", panel.transform, "", -650, 110, 200))
            .Set("text_Line", Text("Text_Line", panel.transform, "", 0, 0, 1500, 200));

        Obj("EventSystem", root.transform).Add<EventSystem>();
        return root;
    }

    // ---- MainScene: the menu ----

    static void MainMenu()
    {
        Canvas canvas = Canvas("Canvas");
        Transform menu = canvas.transform;
        Main_GameManager gm = Obj("Main_GameManager").Add<Main_GameManager>();
        gm.Set("text_Gold", Text("Text_Gold", menu, "", 760, 500));
        GameObject guide = null, credit = null, renovation = null;
        for (int i = 0; i < Prefabs.Characters.Length; i++)
        {
            int index = i;
            Button("Button_Start_" + Prefabs.Characters[i], menu, () => gm.Button_GameStart(index), -700, 300 - 100 * i);
        }
        Button("Button_Guide", menu, () => guide.SetActive(true), -700, -50);
        Button("Button_Credit", menu, () => credit.SetActive(true), -700, -150);
        string[] notYet = { "Button_Manage", "Button_ScreenSettings", "Button_Shop" };
        for (int i = 0; i < notYet.Length; i++) Button(notYet[i], menu, () => renovation.SetActive(true), -400 + 250 * i, -450);
        guide = Guide(menu);
        credit = Credit(menu);
        renovation = Image("Popup_InRenovation", menu, 0, 0, 600, 300).gameObject;
        Text("Text_InRenovation", renovation.transform, "준비 중입니다");
        renovation.Add<Popup_InRenovation>();
        renovation.SetActive(false);
        MainCamera();
    }

    static GameObject Guide(Transform parent)
    {
        GameObject panel = FullScreen("UI_SystemInfo", parent).gameObject;
        UI_SystemInfoController c = panel.Add<UI_SystemInfoController>();
        Button("Button_Menu_Item", panel.transform, c.Button_Menu_Item, -850, 300);
        Button("Button_Menu_Charater", panel.transform, c.Button_Menu_Charater, -850, 200);
        Button("Button_Exit", panel.transform, c.Button_Exit, 880, 500, 100, 60);

        GameObject scrollItem = UI("ScrollView_Item", panel.transform, 100, -40, 1500, 900);
        GameObject content = UI("Content", UI("Viewport", scrollItem.transform, 0, 0, 1500, 900).transform, 0, 0, 1500, 900);
        content.Add<VerticalLayoutGroup>().spacing = 20;
        UI("Scrollbar", scrollItem.transform, 760, 0, 20, 900).Add<Scrollbar>();

        GameObject scrollCharacter = UI("ScrollView_Charater", panel.transform, 100, -40, 1500, 900).Inactive();
        for (int i = 0; i < Prefabs.Characters.Length; i++)
        {
            int index = i;
            Button("Button_Character_" + Prefabs.Characters[i], scrollCharacter.transform, () => c.Button_Character(index), -450 + 450 * i, 0, 400, 600);
        }

        GameObject detail = FullScreen("Popup_Detail", panel.transform).gameObject;
        GameObject characterDetail = FullScreen("Popup_Character_Detail", panel.transform).gameObject;
        c.Set("Prefab_Category", Prefabs.GuideCategory).Set("Prefab_Button", Prefabs.GuideButton).Set("item_Categories", content.transform)
            .Set("scrollView_Item", scrollItem).Set("scrollView_Charater", scrollCharacter)
            .Set("Popup_Detail", detail).Set("Popup_Detail_Item_Image", Image("Item_Image", detail.transform, -400, 0, 300, 300, false))
            .Set("Popup_Detail_Item_Text_Name", Text("Text_Name", detail.transform, "", 200, 200, 600))
            .Set("Popup_Detail_Item_Text_Info", Text("Text_Info", detail.transform, "", 200, 0, 600, 200))
            .Set("Popup_Detail_Item_Button_Image", Button("Button_OK", detail.transform, c.Button_Popup_Detail_OK, 0, -350).GetComponent<Image>())
            .Set("Popup_Character_Detail", characterDetail)
            .Set("Popup_Character_Detail_Item_Image", Image("Item_Image", characterDetail.transform, -400, 0, 300, 600, false))
            .Set("Popup_Character_Detail_Item_Text_Name", Text("Text_Name", characterDetail.transform, "", 200, 200, 600))
            .Set("Popup_Character_Detail_Item_Text_Info", Text("Text_Info", characterDetail.transform, "", 200, 0, 600, 200))
            .Set("Popup_Character_Detail_Item_Button_Image", Button("Button_OK", characterDetail.transform, c.Button_Popup_Character_Detail_OK, 0, -350).GetComponent<Image>());
        detail.SetActive(false);
        characterDetail.SetActive(false);
        panel.SetActive(false);
        return panel;
    }

    static GameObject Credit(Transform parent)
    {
        GameObject panel = FullScreen("UI_Credit", parent).gameObject;
        Text("Text_Credit", panel.transform, "Credits", 0, 0, 1200, 800);
        UI_CredditController c = panel.Add<UI_CredditController>()
            .Set("scrollbar", UI("Scrollbar", panel.transform, 900, 0, 20, 1000).Add<Scrollbar>()).Set("speed", 0.1f);
        Button("Button_Exit", panel.transform, c.Button_Exit, 880, 500, 100, 60);
        panel.SetActive(false);
        return panel;
    }

    // ---- InGameScene: a run ----

    static void InGame()
    {
        GameObject mapObject = Obj("MapController");
        string[] mapNames = Enum.GetNames(typeof(MapController.MapName));
        var maps = new GameObject[mapNames.Length];
        for (int i = 0; i < maps.Length; i++)
        {
            maps[i] = Obj(mapNames[i], mapObject.transform);
            BoxCollider ground = Obj("Ground", maps[i].transform).Tagged("Ground", GroundLayer).Add<BoxCollider>();
            ground.size = new Vector3(300f, 1f, 300f);
            ground.center = new Vector3(0f, -0.5f, 0f);
        }
        MapController mapController = mapObject.Add<MapController>().Set("maps", maps);

        Transform enemies = Obj("Enemies").transform;
        Obj("DropItems");
        Obj("VFXs");
        MainCamera().gameObject.Add<InGame_CameraController>();
        Obj("UI Camera").Add<Camera>();

        Canvas canvas = Canvas("Canvas");
        GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
        Transform ui = canvas.transform;

        GameObject world = UI("UI_World", ui, 0, 0, Screen.width, Screen.height);
        Gauge("Gauge", Image("Player_HP_Frame", world.transform, 0, 0, 100, 15, false).transform, 1f, 0, 0, 100, 15);
        Image bossFrame = Image("Boss_HP_Frame", world.transform, 0, 450, 1200, 30, false);
        bossFrame.gameObject.Add<Boss_HP_Bar>();
        bossFrame.enabled = false;
        Gauge("Gauge", bossFrame.transform, 1f, 0, 0, 1200, 30).enabled = false;

        GameObject hud = UI("UI_InGame", ui, 0, 0, Screen.width, Screen.height);
        UI_InGameController hudController = hud.Add<UI_InGameController>();
        GameObject expBar = UI("ExpBar", hud.transform, 0, 520, Screen.width, 40);
        Gauge("Gage", UI("GageBackground", expBar.transform, 0, 0, Screen.width, 40).transform, 0f, 0, 0, Screen.width, 40);
        Text("Text_Level", expBar.transform, "1", -900, 0, 60);
        GameObject skill = UI("Skill", hud.transform, 820, -420, 120, 120);
        Image skillIcon = Image("Icon", skill.transform, 0, 0, 120, 120, false);
        Gauge("Cooldown", skill.transform, 0f, 0, 0, 120, 120);
        Transform inGameItems = ItemSlots("InGame_Items", hud.transform, -650, 400);

        GameObject pause = FullScreen("UI_Pause", ui).gameObject;
        UI_PauseController pauseController = pause.Add<UI_PauseController>();
        Transform pauseItems = ItemSlots("Pause_Items", pause.transform, 300, 200);
        GameObject settings = FullScreen("UI_Settings", ui).gameObject;
        GameObject upgrade = FullScreen("UI_Upgrade", ui).gameObject;
        GameObject upgradeList = UI("List", upgrade.transform, 0, 0, 1400, 600);
        upgradeList.Add<HorizontalLayoutGroup>().spacing = 50;
        GameObject develop = UI("DevelopPanel", ui, -700, -250, 400, 500);
        TMP_Text developText = Text("Text_DevelopPanel", develop.transform, "", 0, 50, 400, 400);

        GameObject buttonPause = Button("Button_Pause", hud.transform, hudController.Pause, 880, 470, 100, 60).gameObject;
        hudController.Set("UI_Pause", pause).Set("UI_Upgrade", upgrade).Set("Button_Pause", buttonPause).Set("inGame_items", inGameItems)
            .Set("pause_items", pauseItems).Set("synergyLevelSprite", new Sprite("SynergyLevel"))
            .Set("text_PlayTime", Text("Text_PlayTime", hud.transform, "00:00", 0, 460))
            .Set("text_killCount", Text("Text_KillCount", hud.transform, "0", 700, 460))
            .Set("text_InGameCoin", Text("Text_InGameCoin", hud.transform, "0", 700, 410))
            .Set("skill_Icon", skillIcon);

        GameObject popupExit = FullScreen("Popup_Exit", pause.transform).gameObject;
        Button("Button_Exit", popupExit.transform, pauseController.Button_PopupExit_Exit, -150, 0);
        Button("Button_Cancel", popupExit.transform, pauseController.Button_PopupExit_Cancel, 150, 0);
        popupExit.SetActive(false);
        Button("Button_Continue", pause.transform, pauseController.Button_Continue, -600, -300);
        Button("Button_Settings", pause.transform, pauseController.Button_Settings, -350, -300);
        Button("Button_Exit", pause.transform, pauseController.Button_Exit, -100, -300);
        pauseController.Set("graphicRaycaster", raycaster).Set("Popup_Exit", popupExit).Set("UI_Settings", settings).Set("Button_Pause", buttonPause)
            .Set("text_Status_Name", Text("Text_Status_Name", pause.transform, "최대 체력\nHP 회복\n피해 감소\n이동 속도\n\n무기 피해\n무기 지속시간\n쿨타임\n획득 범위\n\n경험치 획득", -700, 100, 300, 500))
            .Set("text_Status_Value", Text("Text_Status_Value", pause.transform, "", -400, 100, 300, 500))
            .Set("defaultWeaponImage", Image("Image_DefaultWeapon", pause.transform, 100, -150, 100, 100, false))
            .Set("defaultPartImage", Image("Image_DefaultPart", pause.transform, 250, -150, 100, 100, false))
            .Set("defaultSynergyImage", Image("Image_DefaultSynergy", pause.transform, 400, -150, 100, 100, false));

        AudioManager audio = AudioManager.instance;
        settings.Add<UI_Control>();
        Slider("Slider_Master", settings.transform, 0, 1, audio.masterVolume, v => AudioManager.instance.masterVolume = v, 0, 150);
        Slider("Slider_BGM", settings.transform, 0, 1, audio.BGMVolume, v => AudioManager.instance.BGMVolume = v, 0, 50);
        Slider("Slider_GameSFX", settings.transform, 0, 1, audio.GameSFXVolume, v => AudioManager.instance.GameSFXVolume = v, 0, -50);
        Slider("Slider_ButtonSFX", settings.transform, 0, 1, audio.ButtonSFXVolume, v => AudioManager.instance.ButtonSFXVolume = v, 0, -150);
        Button("Button_Exit", settings.transform, settings.GetComponent<UI_Control>().Button_Exit, 880, 500, 100, 60);

        upgrade.Add<UI_UpgradeController>().Set("graphicRaycaster", raycaster).Set("UI_inGameController", hudController)
            .Set("upgradeList", upgradeList.transform).Set("upgradePrefab", Prefabs.UpgradeCard);
        pause.SetActive(false);
        settings.SetActive(false);
        upgrade.SetActive(false);

        InGame_GameManager gm = Obj("InGame_GameManager").Add<InGame_GameManager>();
        Slider timeSlider = Slider("Slider_Develop_TimeScale", develop.transform, 0, 600, 0, v => gm.Slider_Develop_TimeScaleChanged(), 0, -200);
        Text("Text (TMP)", timeSlider.transform, "시간 설정(초): 0초", 0, 30);
        pauseController.Set("inGame_GameManager", gm);

        EnemySpawnManager spawner = Obj("EnemySpawnManager").Add<EnemySpawnManager>().Set("enemies", enemies)
            .Set("Prefab_DropItem_Exps", Prefabs.DropItems[..4]).Set("Prefab_DropItem_Others", Prefabs.DropItems[4..])
            .Set("Prefab_Turret_Tutorial", Prefabs.TutorialTurret).Set("Prefab_turret", Prefabs.Turret).Set("Prefab_tank", Prefabs.Tank)
            .Set("Prefab_drone", Prefabs.Drone).Set("Prefab_boss", Prefabs.Boss);
        gm.Set("mapController", mapController).Set("UI_inGameController", hudController).Set("enemySpawnManager", spawner)
            .Set("text_developPanel", developText).Set("Slider_Develop_TimeScale", timeSlider);
    }

    /// <summary>
    /// Child 0 the weapon slots, child 1 the part slots; in a slot, Frame/Icon is the icon and Levels
    /// holds five level pips, filled images so that the screen shows them.
    /// </summary>
    static Transform ItemSlots(string name, Transform parent, float x, float y)
    {
        GameObject items = UI(name, parent, x, y, 600, 160);
        foreach (string list in new[] { "Weapons", "Parts" })
        {
            GameObject row = UI(list, items.transform, 0, list == "Weapons" ? 40 : -40, 600, 70);
            row.Add<HorizontalLayoutGroup>().spacing = 10;
            for (int i = 0; i < 5; i++)
            {
                GameObject slot = UI("Slot" + i, row.transform, 0, 0, 100, 70);
                GameObject frame = UI("Frame", slot.transform, 0, 5, 60, 60);
                Image("Background", frame.transform, 0, 0, 60, 60, false);
                Gauge("Icon", frame.transform, 1f, 0, 0, 60, 60).enabled = false;
                GameObject levels = UI("Levels", slot.transform, 0, -30, 100, 10);
                levels.Add<HorizontalLayoutGroup>().spacing = 2;
                for (int j = 0; j < 5; j++) Gauge("Level" + j, levels.transform, 1f, 0, 0, 18, 10).gameObject.SetActive(false);
            }
        }
        return items.transform;
    }
}
