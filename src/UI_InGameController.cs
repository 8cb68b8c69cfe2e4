/*
 * Keeps the in-game HUD in step with game state. The kill counter is pushed through a property
 * setter, and the coin counter is pulled from DataManager each frame. The weapon and part slot
 * icons are redrawn only when UpdateItemSlots is called, which draws the same slot data twice:
 * once into the HUD rows under inGame_items and once into the pause menu rows under pause_items.
 * Pause hands control to the pause panel, whose own controller restores the pause button when that
 * panel closes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_InGameController : MonoBehaviour
{

 
    [SerializeField]
    private GameObject UI_Pause;
    public GameObject UI_Upgrade;

    [SerializeField]
    private GameObject Button_Pause;
    [SerializeField]
    private Transform inGame_items;
    [SerializeField]
    private Transform pause_items;

    [SerializeField]
    private Sprite synergyLevelSprite;
    
    public TMP_Text text_PlayTime;

    int _killCount;
    [SerializeField]
    private TMP_Text text_killCount;
    /// <summary>
    /// Writing the count also refreshes its label with thousands separators, so 12345 shows as
    /// "12,345". Reading the count never touches the UI.
    /// </summary>
    public int killCount
    {
        get { return _killCount; }
        set
        {
            _killCount = value;
            text_killCount.text = _killCount.ToString("#,##0");
        } 
    }
    /// <summary>
    /// Last coin value shown. Update compares it with DataManager so the label is rewritten only
    /// when the total changes, not on every frame.
    /// </summary>
    private int inGameCoin;
    [SerializeField]
    private TMP_Text text_InGameCoin;
    public Image skill_Icon;

    // Update is called once per frame
    void Update()
    {
        if (inGameCoin != DataManager.instance.inGameCoin)
        {
            inGameCoin = DataManager.instance.inGameCoin;
            text_InGameCoin.text = inGameCoin.ToString("#,##0");
        }
    }

    /// <summary>
    /// Does nothing while any UI input handler is registered. The pause and upgrade panels register
    /// themselves when enabled, so pausing cannot open on top of another panel.
    /// </summary>
    public void Pause()
    {
        if (InputManager.instance.currentUI_InputHander != null)
        {
            return;
        }

        Button_Pause.SetActive(false);
        UI_Pause.SetActive(true);
        DataManager.instance.inGamePaused = true;
    }

    /// <summary>
    /// Each row parent must have child 0 for weapons and child 1 for parts. Each slot holds its
    /// icon Image at child 0, then child 1, and its level markers under child 1. A slot list longer
    /// than the row's slot children makes GetChild fail.
    /// </summary>
    public void UpdateItemSlots()
    {
        // Weapon
        Transform weapons = inGame_items.GetChild(0);
        Transform parts = inGame_items.GetChild(1);
        for (int i = 0; i < DataManager.instance.weaponSlots.Count; i++)
        {
            if (DataManager.instance.weaponSlots[i] is Weapon)
            {
                Sprite sprite = ((Weapon)DataManager.instance.weaponSlots[i]).sprite;
                int cntLevel = ((Weapon)DataManager.instance.weaponSlots[i]).cntLevel;
                weapons.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite;
                weapons.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().enabled = true;
                
                // Turns on the first cntLevel markers, so level 3 shows markers 0 to 2. Markers
                // are only switched on here, never off.
                for (int j = 0; j < cntLevel; j++)
                {
                    weapons.GetChild(i).GetChild(1).GetChild(j).gameObject.SetActive(true);
                }
            } else if (DataManager.instance.weaponSlots[i] is Synergy)
            {
                // A synergy sits in the slot of the weapon it replaced, so the icon is already
                // enabled. All its markers are restyled with the synergy sprite and hidden, then
                // exactly one is shown, which needs at least one marker child.
                Sprite sprite = ((Synergy)DataManager.instance.weaponSlots[i]).sprite;
                weapons.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite;

                for (int j = 0; j < weapons.GetChild(i).GetChild(1).childCount; j++)
                {
                    weapons.GetChild(i).GetChild(1).GetChild(j).GetComponent<Image>().sprite = synergyLevelSprite;
                    weapons.GetChild(i).GetChild(1).GetChild(j).gameObject.SetActive(false);
                }
                weapons.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
            }

        }
        for (int i = 0; i < DataManager.instance.partSlots.Count; i++)
        {
            Sprite sprite = DataManager.instance.partSlots[i].sprite;
            int cntLevel = DataManager.instance.partSlots[i].cntLevel;
            parts.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite;
            parts.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().enabled = true;

            for (int j = 0; j < cntLevel; j++)
            {
                parts.GetChild(i).GetChild(1).GetChild(j).gameObject.SetActive(true);
            }
        }

        // Repeats the same drawing for the pause menu rows, which follow the same child layout as
        // the HUD rows.
        weapons = pause_items.GetChild(0);
        parts = pause_items.GetChild(1);
        for (int i = 0; i < DataManager.instance.weaponSlots.Count; i++)
        {
            if (DataManager.instance.weaponSlots[i] is Weapon)
            {
                Sprite sprite = ((Weapon)DataManager.instance.weaponSlots[i]).sprite;
                int cntLevel = ((Weapon)DataManager.instance.weaponSlots[i]).cntLevel;
                weapons.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite;
                weapons.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().enabled = true;

                for (int j = 0; j < cntLevel; j++)
                {
                    weapons.GetChild(i).GetChild(1).GetChild(j).gameObject.SetActive(true);
                }
            }
            else if (DataManager.instance.weaponSlots[i] is Synergy)
            {
                Sprite sprite = ((Synergy)DataManager.instance.weaponSlots[i]).sprite;
                weapons.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite;
                for (int j = 0; j < weapons.GetChild(i).GetChild(1).childCount; j++)
                {
                    weapons.GetChild(i).GetChild(1).GetChild(j).GetComponent<Image>().sprite = synergyLevelSprite;
                    weapons.GetChild(i).GetChild(1).GetChild(j).gameObject.SetActive(false);
                }
                weapons.GetChild(i).GetChild(1).GetChild(0).gameObject.SetActive(true);
            }

        }
        for (int i = 0; i < DataManager.instance.partSlots.Count; i++)
        {
            Sprite sprite = DataManager.instance.partSlots[i].sprite;
            int cntLevel = DataManager.instance.partSlots[i].cntLevel;
            parts.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite;
            parts.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().enabled = true;

            for (int j = 0; j < cntLevel; j++)
            {
                parts.GetChild(i).GetChild(1).GetChild(j).gameObject.SetActive(true);
            }
        }
    }
}
