/*
 * Runs the pause menu. While enabled it is the registered input handler; it shows the character's
 * default weapon, matching part and synergy images, and formats the player's current stat bonuses
 * into one multi-line text. Stat values are read from InGame_GameManager's player controller and
 * the ItemCollector each time the panel is enabled. Continue, Escape and Settings close the panel
 * by deactivating its object, after which OnDisable releases input and brings back the pause
 * button that UI_InGameController.Pause hid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


public class UI_PauseController : MonoBehaviour, IInputHandler
{
    #region Exteral
    [SerializeField]
    private GraphicRaycaster graphicRaycaster;
    [SerializeField]
    private InGame_GameManager inGame_GameManager;

    
    /// <summary>
    /// Found on the first enable under the player's transform, then reused on later enables.
    /// </summary>
    private ItemCollector itemCollector;
    #endregion Exteral
    
    [SerializeField]
    private GameObject Popup_Exit;
    [SerializeField]
    private TMP_Text text_Status_Name;
    [SerializeField]
    private TMP_Text text_Status_Value;

    [SerializeField]
    private GameObject UI_Settings;

    [SerializeField]
    private GameObject Button_Pause;

    [SerializeField]
    private Image defaultWeaponImage;
    [SerializeField]
    private Image defaultPartImage;
    [SerializeField]
    private Image defaultSynergyImage;

    private void OnEnable()
    {
        InputManager.instance.currentUI_InputHander = this;
        if (itemCollector == null)
        {
            // The path is relative to the player controller's transform. If that child is missing,
            // Find returns null and the GetComponent call throws.
            itemCollector = InGame_GameManager.instance.playerController.transform.Find("GameObjects/ItemCollector").GetComponent<ItemCollector>();
        }
        UpdateStatus();
    }

    private void OnDisable()
    {
        InputManager.instance.currentUI_InputHander = null;
        Button_Pause.SetActive(true);
    }

    // Start is called before the first frame update
    void Start()
    {
        // The character id indexes DataManager.weapons directly. The part image is looked up
        // through that weapon's synergy part code.
        defaultWeaponImage.sprite = DataManager.instance.weapons[inGame_GameManager.playerController.cntCharacter.id].sprite;
        defaultPartImage.sprite = DataManager.instance.parts[DataManager.instance.GetPartIndex(DataManager.instance.weapons[inGame_GameManager.playerController.cntCharacter.id].synergyPartCode)].sprite;
        defaultSynergyImage.sprite = DataManager.instance.weapons[inGame_GameManager.playerController.cntCharacter.id].synergy.sprite;
    }

    public void UpdateStatus()
    {

        StringBuilder sb = new StringBuilder();

        // Shows base max HP followed by its bonus, which is the base times the summed multipliers,
        // truncated. Base 100 with multipliers 0.1 and 0.2 gives "100 +30".
        sb.AppendLine($"{InGame_GameManager.instance.playerController.cntCharacter.maxHP} " + GetStatusString((int)(InGame_GameManager.instance.playerController.cntCharacter.maxHP * InGame_GameManager.instance.playerController.Extra_MaxHP_Multiplers.Values.Sum())));
        // Recovery, damage reduction and movement speed lines follow. The blank lines split the
        // text into groups.
        sb.AppendLine(GetStatusString((int)(InGame_GameManager.instance.playerController.maxHP * InGame_GameManager.instance.playerController.hpRecoveryFactor)));
        sb.AppendLine(GetStatusString((int)(InGame_GameManager.instance.playerController.damageReductionFactor * 100)));
        sb.AppendLine(GetStatusPercentString(InGame_GameManager.instance.playerController.Extra_MovementSpeed_Multiplers.Values.Sum()));
        sb.AppendLine();

        sb.AppendLine(GetStatusPercentString(InGame_GameManager.instance.playerController.Extra_AllWeaponDamage_Multipler.Values.Sum()));
        sb.AppendLine(GetStatusPercentString(InGame_GameManager.instance.playerController.Extra_AllWeaponDuration_Multipler.Values.Sum()));
        // Cooldown multipliers combine by product, not by sum. Multipliers of 0.9 and 0.8 give
        // 0.72, shown as "-28%"; with no entries the product stays 1 and shows "+0%".
        float sum = 1;
        foreach (var item in InGame_GameManager.instance.playerController.Extra_AllWeaponCooldown_Multipler.Values)
        {
            sum *= item;
        }
        sb.AppendLine(GetStatusPercentString2(sum));
        sb.AppendLine(GetStatusString(itemCollector.collectRadius) + "m");
        sb.AppendLine();

        sb.AppendLine(GetStatusPercentString(InGame_GameManager.instance.playerController.Extra_ExpGainMultipler.Values.Sum()));

        text_Status_Value.text = sb.ToString();
    }

    /// <summary>
    /// Adds a "+" prefix to zero and positive values. Negative values already carry their minus
    /// sign.
    /// </summary>
    string GetStatusString(float value)
    {
        if (value < 0)
        {
            return string.Format("{0}", value);
        }
        else
        {
            return string.Format("+{0}", value);
        }
    }

    /// <summary>
    /// Reads the value as a fraction and truncates toward zero. So 0.155 gives "+15%" and -0.05
    /// gives "-5%".
    /// </summary>
    string GetStatusPercentString(float value)
    {
        int statusValue = (int)(value * 100);
        if (statusValue < 0)
        {
            return string.Format("{0}%", statusValue);
        }
        else
        {
            return string.Format("+{0}%", statusValue);
        }
    }

    /// <summary>
    /// Reads the value as a multiplier around 1, rounded to a whole percent. So 0.72 gives "-28%"
    /// and 1.1 gives "+10%".
    /// </summary>
    string GetStatusPercentString2(float value)
    {
        int statusValue = Mathf.RoundToInt(value * 100);
        if (statusValue < 100)
        {
            return string.Format("-{0}%", 100 - statusValue);
        }
        else
        {
            return string.Format("+{0}%", statusValue - 100);
        }
    }

    /// <summary>
    /// Deactivating the object runs OnDisable, which clears the input handler and shows the pause
    /// button again.
    /// </summary>
    public void Button_Continue()
    {
        DataManager.instance.inGamePaused = false;
        gameObject.SetActive(false);
    }
    public void Button_Exit()
    {
        Popup_Exit.SetActive(true);
    }

    public void Button_PopupExit_Exit()
    {
        inGame_GameManager.GameOver();
    }

    public void Button_PopupExit_Cancel()
    {
        Popup_Exit.SetActive(false);
    }

    /// <summary>
    /// OnDisable also runs here. inGamePaused stays true while the settings panel is open.
    /// </summary>
    public void Button_Settings()
    {
        gameObject.SetActive(false);
        UI_Settings.SetActive(true);
    }

    /// <summary>
    /// Only the left button casts against this canvas at the cursor position.
    /// </summary>
    public void MouseDown(int button)
    {
        if (button == 0)
        {
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = Input.mousePosition;
            graphicRaycaster.Raycast(eventData, raycastResults);
            if (raycastResults.Count > 0)
            {
                GameObject gameObject = raycastResults[0].gameObject;
            }
        }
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
    /// <summary>
    /// Escape resumes play, the same as the Continue button.
    /// </summary>
    public void KeyDown(KeyCode keyCode)
    {
        if (keyCode == KeyCode.Escape)
        {
            Button_Continue();
        }
    }
    public void KeyHold(KeyCode keyCode)
    {

    }
    public void KeyUp(KeyCode keyCode)
    {

    }
}
