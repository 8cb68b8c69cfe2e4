using TMPro;
using UnityEngine;

public class Main_GameManager : MonoBehaviour
{
    [SerializeField]
    TMP_Text text_Gold;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Shows the coin count with grouping, e.g. 1234567 as "1,234,567" and 0 as "0".
        text_Gold.text = DataManager.instance.coin.ToString("#,##0");
    }

    /// <summary>
    /// Starts a run with the character at index in DataManager.characters, on the map DataManager
    /// holds.
    /// </summary>
    public void Button_GameStart(int index)
    {
        DataManager.instance.seletedCharacter = DataManager.instance.characters[index];
        SceneLoadManager.instance.StartCoroutine(SceneLoadManager.instance.LoadSceneAndFadeOut("InGameScene"));
    }
}
