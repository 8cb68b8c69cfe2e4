/*
 * Runs the title screen: it starts data, dialogue and MainScene loading, shows their combined
 * progress on a bar, then waits for a key press, plays a short transition and activates the
 * preloaded scene. MainScene loads on SceneLoadManager with activation held back, so it appears
 * only when this coroutine sets allowSceneActivation at its end.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Title_GameManager : MonoBehaviour
{
    private float totalProgress;

    [SerializeField] private GameObject dontDestoryObjects;         // 삭제되지 않는 오브젝트 (모든 매니저 스크립트 포함)

    [SerializeField] private GameObject loadingBar;                 // 로딩바 (부모)
    [SerializeField] private Image loadingGauge;                    // 로딩바 (실제 차오르는 게이지)

    [SerializeField] private GameObject text_PressAnyKey;           // 텍스트_PressAnyKey
    [SerializeField] private TMP_Text text_loadPercent;             // 텍스트_로딩바 수치 (퍼센트)

    [SerializeField] private Image background;                     // 배경 이미지
    [SerializeField] private Sprite title2;                         // 배경 이미지2

    [SerializeField] private AudioSource breakGlass;                // 유리 깨지는 소리

    

    private void Start()
    {
        // Detaching the manager root first keeps it alive through the scene switch that ends Load.
        DontDestroyOnLoad(dontDestoryObjects);
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        DataManager.instance.LoadDataAsync();
        // Started on SceneLoadManager so the coroutine belongs to the kept object, not to this
        // scene.
        SceneLoadManager.instance.StartCoroutine(SceneLoadManager.instance.LoadSceneAsync("MainScene"));
        DialogueManager.instance.LoadDataAsync();

        while (totalProgress < 1)
        {
            // The product reaches 1 only when every factor is 1; one manager at 0.5 with the rest
            // at 1 shows 50%.
            totalProgress = DataManager.instance.progress *
                            AudioManager.instance.progress *
                            InputManager.instance.progress *
                            WeaponManager.instance.progress *
                            SceneLoadManager.instance.progress *
                            DialogueManager.instance.progress;

            loadingGauge.fillAmount = totalProgress;
            text_loadPercent.text = $"{Mathf.RoundToInt(totalProgress * 100)}%";
            yield return null;
        }

        loadingBar.SetActive(false);
        text_PressAnyKey.SetActive(true);

        while (!Input.anyKeyDown)
        {
            yield return null;
        }
        breakGlass.Play();

        background.sprite = title2;

        yield return new WaitForSeconds(2);

        if (SceneLoadManager.instance.Fade_Coroutine == null)
        {
            // Waiting on the fade makes activation happen only after the screen is black.
            yield return SceneLoadManager.instance.Fade_Coroutine = SceneLoadManager.instance.StartCoroutine(SceneLoadManager.instance.FadeScreen(true));
        }

        SceneLoadManager.instance.asyncLoad.allowSceneActivation = true;
    }
}
