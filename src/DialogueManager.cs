using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Loads the dialogue lines and shows a speaker's lines one at a time in its panel. While the panel
/// is open it holds the UI input, which pauses the game.
/// </summary>
public class DialogueManager : MonoBehaviour, IInputHandler
{
    public static DialogueManager instance;

    [System.NonSerialized]
    public float progress;

    [SerializeField] private TextAsset dialogueData;     // 대사 데이터 (화자, 키, 대사를 탭으로 구분)
    [SerializeField] private GameObject panel_Dialogue;  // 대화창
    [SerializeField] private TMP_Text text_Speaker;      // 텍스트_화자
    [SerializeField] private TMP_Text text_Line;         // 텍스트_대사

    private Dictionary<string, List<string>> dialogues = new Dictionary<string, List<string>>();
    private List<string> cntLines;
    private int cntLineIndex;

    private void Awake()
    {
        if (instance == null) instance = this;
        else return;
    }

    public void LoadDataAsync()
    {
        StartCoroutine(LoadDataAsync_Coroutine());
    }

    /// <summary>
    /// Each line of the data file is "speaker, key, line" separated by tabs; a key's lines keep the
    /// file's order.
    /// </summary>
    IEnumerator LoadDataAsync_Coroutine()
    {
        progress = 0f;
        foreach (string row in dialogueData.text.Split('\n'))
        {
            string[] cells = row.TrimEnd('\r').Split('\t');
            if (cells.Length < 3) continue;

            string key = cells[0] + "/" + cells[1];
            if (!dialogues.ContainsKey(key)) dialogues.Add(key, new List<string>());
            dialogues[key].Add(cells[2]);
        }

        progress = 1f;
        yield return null;
    }

    public void PlayDialogue(string speaker, string key)
    {
        cntLines = dialogues[speaker + "/" + key];
        cntLineIndex = 0;

        text_Speaker.text = speaker;
        text_Line.text = cntLines[cntLineIndex];
        panel_Dialogue.SetActive(true);
        InputManager.instance.currentUI_InputHander = this;
    }

    /// <summary>
    /// After the last line the panel closes and the input goes back to the game.
    /// </summary>
    private void NextLine()
    {
        cntLineIndex++;
        if (cntLineIndex < cntLines.Count)
        {
            text_Line.text = cntLines[cntLineIndex];
            return;
        }

        panel_Dialogue.SetActive(false);
        InputManager.instance.currentUI_InputHander = null;
    }

    #region 인풋 매니저 함수

    public void MouseDown(int button)
    {
        if (button == 0) NextLine();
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
        if (keyCode == KeyCode.Space || keyCode == KeyCode.Return) NextLine();
    }

    public void KeyHold(KeyCode keyCode)
    {
    }

    public void KeyUp(KeyCode keyCode)
    {
    }

    #endregion
}
