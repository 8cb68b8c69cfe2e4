/*
 * Switches scenes behind a black fade overlay and keeps one shared instance that other scripts
 * reach through a static field. LoadSceneAsync preloads a scene with activation held back and
 * publishes its progress. Setting allowSceneActivation on the stored operation finishes the
 * switch. Fade_Coroutine marks a running fade: it is set when a fade starts and cleared by
 * FadeScreen at its end, and callers skip fading while it is non-null. After each load,
 * OnSceneLoaded reinitialises managers by scene name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoadManager : MonoBehaviour, IInputHandler
{
    public static SceneLoadManager instance;

    private string lastSceneName;

    [System.NonSerialized] public float progress;

    [System.NonSerialized] public AsyncOperation asyncLoad;

    [SerializeField] private Image fadeScreen;     // 페이드인 화면
    
    [SerializeField] private float fadeSecond;     // 페이드인 시간
    
    public Coroutine Fade_Coroutine;

    void Awake()
    {
        // Only the first instance takes the static slot and subscribes to sceneLoaded, so each
        // load runs OnSceneLoaded once.
        if (instance == null)
            instance = this;
        else
            return;

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    // 페이드인 하면서 다음 씬 불러오기 * 페이드인은 로딩 끝난 후 사용
    public IEnumerator LoadSceneAndFadeOut(string sceneName)
    {
        if (Fade_Coroutine == null)
        {
            // StartCoroutine runs FadeScreen up to its first yield before the field is assigned,
            // so FadeScreen's own guard still sees null; the yield waits for full black.
            yield return Fade_Coroutine = StartCoroutine(FadeScreen(true));

            yield return StartCoroutine(LoadSceneAsync(sceneName));

            // asyncLoad is only set by LoadSceneAsync, so this must follow it.
            asyncLoad.allowSceneActivation = true;
        }
    }

    // 비동기로 로드 (다음 씬은 필요한 리소스만 로딩을 진행, 실제 다음 씬은 로딩 X 보류 상태)
    public IEnumerator LoadSceneAsync(string sceneName)
    {
        progress = 0f;
        asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        asyncLoad.allowSceneActivation = false;

        // While activation is off Unity holds progress at 0.9, so adding 0.1 lets this reach 1
        // once loading is done.
        while (progress < 1f)
        {
            progress = asyncLoad.progress + 0.1f;
            yield return null;
        }
    }

    // 페이드 효과 화면
    public IEnumerator FadeScreen(bool fadeOut)
    {
        if (Fade_Coroutine != null)
            yield break;

        fadeScreen.raycastTarget = true;
        float delta = 0;

        while (delta < 1)
        {
            // With fadeSecond 0.5 and 0.1 s frames, delta rises 0.2 a frame and the fade ends
            // after five frames.
            delta += Time.deltaTime / fadeSecond;
            float alpha = fadeOut ? Mathf.Lerp(0.0f, 1f, delta) : Mathf.Lerp(1f, 0.0f, delta);
            fadeScreen.color = new Color(0f, 0f, 0f, alpha);
            yield return null;
        }

        fadeScreen.color = new Color(0f, 0f, 0f, fadeOut ? 1f : 0f);
        fadeScreen.raycastTarget = fadeOut;

        Fade_Coroutine = null;
    }

    // 씬 로드시 실행되는 메서드
    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        switch (scene.name)
        {
            case "TitleScene":
                InputManager.instance.Init();
                break;
            case "MainScene":
                AudioManager.instance.StopBGM();
                // Data is reset only when returning from the game scene, not on arrival from the
                // title.
                if (lastSceneName == "InGameScene")
                {
                    DataManager.instance.ResetData();
                }

                InputManager.instance.Init();
                Fade_Coroutine = StartCoroutine(FadeScreen(false));
                break;
            case "InGameScene":
                InGame_GameManager.instance.Init_InGame();
                Fade_Coroutine = StartCoroutine(FadeScreen(false));
                break;
            // Unlisted scenes leave lastSceneName on the last scene handled above.
            default:
                return;
        }

        lastSceneName = scene.name;
    }

    #region 인풋 매니저 함수

    public void MouseDown(int button)
    {
    }

    public void MouseHold(int button)
    {
    }

    public void MouseUp(int button)
    {
    }

    public void MouseWheelUp()
    {
    }

    public void MouseWheelDown()
    {
    }

    public void KeyDown(KeyCode keyCode)
    {
    }

    public void KeyHold(KeyCode keyCode)
    {
    }

    public void KeyUp(KeyCode keyCode)
    {
    }

    #endregion
}
