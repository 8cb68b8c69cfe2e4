/*
 * Runs the level-up choice panel. Each time it is enabled it takes input, mutes play sound
 * effects, builds a pool of weapons, synergies and parts the player can still gain, and shows up
 * to three random picks as cards. A left click on a card applies it to DataManager's slots,
 * refreshes both slot displays through UI_InGameController, and uses up one of upgradeCount. The
 * panel rerolls while picks remain and deactivates itself after the last one, which returns input
 * and sound. randomResults holds the offered items in card order, so a card's sibling index
 * selects its item.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UI_UpgradeController : MonoBehaviour, IInputHandler
{
    #region Exteral
    [SerializeField]
    private GraphicRaycaster graphicRaycaster;
    [SerializeField]
    private UI_InGameController UI_inGameController;
    #endregion Exteral
    [SerializeField]
    private Transform upgradeList;
    [SerializeField]
    private GameObject upgradePrefab;

    /// <summary>
    /// Offered items, in the same order as the cards under upgradeList. A card's sibling index is
    /// its index in this list.
    /// </summary>
    private List<object> randomResults = new List<object>();

    /// <summary>
    /// Number of picks still owed. MouseDown lowers it by one per applied pick and closes the panel
    /// when it reaches zero.
    /// </summary>
    public int upgradeCount = 0;

    void OnEnable()
    {
        InputManager.instance.currentUI_InputHander = this;
        AudioManager.instance.pausePlayGameSFX = true;
        RandomItems();
    }

    void OnDisable()
    {
        AudioManager.instance.pausePlayGameSFX = false;
        InputManager.instance.currentUI_InputHander = null;
    }

    /// <summary>
    /// An item enters the pool only if it can still gain a level, become a synergy, or fill a free
    /// slot.
    /// </summary>
    private void RandomItems()
    {
        randomResults.Clear();
        List<object> availableItems = new List<object>();
        #region Pass Availabe Items
        #region Weapon
        // The default weapon is offered until it reaches max level. After that its synergy is
        // offered once per roll, but only while the weapon is not yet a synergy and a part with
        // its synergy code is equipped.
        if (InGame_GameManager.instance.playerController.cntCharacter.defaultWeapon.cntLevel < InGame_GameManager.instance.playerController.cntCharacter.defaultWeapon.maxLevel)
        {
            availableItems.Add(InGame_GameManager.instance.playerController.cntCharacter.defaultWeapon);
        }
        else
        {
            if (!InGame_GameManager.instance.playerController.cntCharacter.defaultWeapon.isSynergy)
            {
                foreach (var part in DataManager.instance.partSlots)
                {
                    if (part.code == InGame_GameManager.instance.playerController.cntCharacter.defaultWeapon.synergyPartCode)
                    {
                        availableItems.Add(InGame_GameManager.instance.playerController.cntCharacter.defaultWeapon.synergy);

                        break;
                    }
                }
            }
        }

        // With a free weapon slot, every non-synergy weapon from index 3 on is eligible.
        // Unequipped weapons are offered as new, equipped ones below max level as level-ups, and
        // equipped ones at max level as their synergy when the matching part is equipped.
        if (DataManager.instance.weaponSlots.Count < DataManager.instance.weaponSlotCount)
        {
            for (int i = 3; i < DataManager.instance.weapons.Length; i++)
            {
                if (DataManager.instance.weaponSlots.Contains(DataManager.instance.weapons[i]))
                {
                    if (!DataManager.instance.weapons[i].isSynergy)
                    {
                        if (DataManager.instance.weapons[i].cntLevel == DataManager.instance.weapons[i].maxLevel)
                        {
                            // Adds the synergy once for each equipped part whose code matches.
                            foreach (var part in DataManager.instance.partSlots)
                            {
                                if (part.code == DataManager.instance.weapons[i].synergyPartCode)
                                {
                                    availableItems.Add(DataManager.instance.weapons[i].synergy);
                                }
                            }
                        }
                        else
                        {
                            availableItems.Add(DataManager.instance.weapons[i]);
                        }
                    }
                }
                else if (!DataManager.instance.weapons[i].isSynergy)
                {
                    availableItems.Add(DataManager.instance.weapons[i]);
                }
            }
        }
        else
        {
            // With all weapon slots taken, only equipped weapons from slot 1 on are offered. Slot
            // 0 is not read here, and slots already holding a synergy are skipped.
            for (int i = 1; i < DataManager.instance.weaponSlots.Count; i++)
            {
                if (DataManager.instance.weaponSlots[i] is Synergy)
                {
                    continue;
                }
                Weapon weapon = (Weapon)DataManager.instance.weaponSlots[i];

                if (weapon.cntLevel == weapon.maxLevel)
                {
                    foreach (var part in DataManager.instance.partSlots)
                    {
                        if (part.code == weapon.synergyPartCode)
                        {
                            availableItems.Add(weapon.synergy);
                        }
                    }
                }
                else
                {
                    availableItems.Add(weapon);
                }
            }
        }
        #endregion
        #region Part
        // With a free part slot, any part below max level is eligible, equipped or not. Otherwise
        // only equipped parts below max level are offered.
        if (DataManager.instance.partSlots.Count < DataManager.instance.partSlotCount)
        {
            for (int i = 0; i < DataManager.instance.parts.Length; i++)
            {
                if (DataManager.instance.parts[i].cntLevel != DataManager.instance.parts[i].maxLevel)
                {
                    availableItems.Add(DataManager.instance.parts[i]);
                }
            }
        }
        else
        {
            for (int i = 0; i < DataManager.instance.partSlots.Count; i++)
            {
                if (DataManager.instance.partSlots[i].cntLevel != DataManager.instance.partSlots[i].maxLevel)
                {
                    availableItems.Add(DataManager.instance.partSlots[i]);
                }
            }
        }
        
        #endregion
        #endregion
        // Clears the previous cards back to front. Destroy completes at the end of the frame, so
        // by the next click only the new cards remain and their sibling indices line up with
        // randomResults.
        for (int i = upgradeList.childCount - 1; i >= 0; i--)
        {
            Destroy(upgradeList.GetChild(i).gameObject);
        }

        if (availableItems.Count > 0)
        {
            List<object> letsRandomItem = new List<object>();
            // Draws without replacement, since each pick is removed from the pool. Five candidates
            // give 3 distinct cards; two candidates give 2 cards.
            int pickCount = Mathf.Min(availableItems.Count, 3);
            for (int i = 0; i < pickCount; i++)
            {
                int randomIndex = Random.Range(0, availableItems.Count);

                letsRandomItem.Add(availableItems[randomIndex]);
                randomResults.Add(letsRandomItem[i]);
                availableItems.RemoveAt(randomIndex);
                
            }

            // Cards are created in draw order, matching randomResults. The branches below compare
            // exact runtime types.
            for (int i = 0; i < letsRandomItem.Count; i++)
            {
                Transform letsRandomUpgrade = 
                    Instantiate(upgradePrefab, upgradeList).transform;
                if (letsRandomItem[i].GetType() == typeof(Weapon))
                {
                    Weapon weaponItem = (Weapon)letsRandomItem[i];
                    letsRandomUpgrade.Find("ItemImage").GetComponent<Image>().sprite = weaponItem.sprite;
                    letsRandomUpgrade.Find("Text_ItemName").GetComponent<TMP_Text>().text = weaponItem.name;

                    // An equipped weapon shows its level step, so level 2 shows "2 LV   >   3 LV".
                    // An unequipped weapon shows a fixed label instead. Both describe the next
                    // level's info.
                    if (DataManager.instance.weaponSlots.Count > 0 && DataManager.instance.weaponSlots.Contains(weaponItem))
                    {
                        letsRandomUpgrade.Find("Text_ItemInfo").GetComponent<TMP_Text>().text = weaponItem.GetInfo(weaponItem.cntLevel + 1);
                        letsRandomUpgrade.Find("Text_ItemNextLevel").GetComponent<TMP_Text>().text = $"{weaponItem.cntLevel} LV   >   {weaponItem.cntLevel + 1} LV";
                    }
                    else
                    {
                        letsRandomUpgrade.Find("Text_ItemInfo").GetComponent<TMP_Text>().text = weaponItem.GetInfo(weaponItem.cntLevel + 1);
                        letsRandomUpgrade.Find("Text_ItemNextLevel").GetComponent<TMP_Text>().text = $"새 무기";
                    }
                    
                }
                else if (letsRandomItem[i].GetType() == typeof(Synergy))
                {
                    Synergy synergyItem = (Synergy)letsRandomItem[i];
                    letsRandomUpgrade.Find("ItemImage").GetComponent<Image>().sprite = synergyItem.sprite;
                    letsRandomUpgrade.Find("Text_ItemName").GetComponent<TMP_Text>().text = synergyItem.name;
                    letsRandomUpgrade.Find("Text_ItemInfo").GetComponent<TMP_Text>().text = synergyItem.info;
                    letsRandomUpgrade.Find("Text_ItemNextLevel").GetComponent<TMP_Text>().text = $"시너지";
                }
                else if (letsRandomItem[i].GetType() == typeof(Part))
                {
                    Part partItem = (Part)letsRandomItem[i];
                    letsRandomUpgrade.Find("ItemImage").GetComponent<Image>().sprite = partItem.sprite;
                    letsRandomUpgrade.Find("Text_ItemName").GetComponent<TMP_Text>().text = partItem.name;

                    // Parts follow the same rule as weapons: a level step when equipped, a fixed
                    // label otherwise.
                    if (DataManager.instance.partSlots.Count > 0 && DataManager.instance.partSlots.Contains(partItem))
                    {
                        letsRandomUpgrade.Find("Text_ItemInfo").GetComponent<TMP_Text>().text = partItem.GetInfo(partItem.cntLevel + 1);
                        letsRandomUpgrade.Find("Text_ItemNextLevel").GetComponent<TMP_Text>().text = $"{partItem.cntLevel} LV   >   {partItem.cntLevel + 1} LV";
                    }
                    else
                    {
                        letsRandomUpgrade.Find("Text_ItemInfo").GetComponent<TMP_Text>().text = partItem.GetInfo(partItem.cntLevel+ 1);
                        letsRandomUpgrade.Find("Text_ItemNextLevel").GetComponent<TMP_Text>().text = $"새 파츠";
                    }
                }
            }
        }
        else
        {
            // With an empty pool, every upgradeItems entry becomes a card, with no cap of three,
            // and the level line is left empty.
            for (int i = 0; i < DataManager.instance.upgradeItems.Length; i++)
            {
                randomResults.Add(DataManager.instance.upgradeItems[i]);

                Transform letsRandomUpgrade =
                    Instantiate(upgradePrefab, upgradeList).transform;

                letsRandomUpgrade.Find("ItemImage").GetComponent<Image>().sprite = DataManager.instance.upgradeItems[i].sprite;
                letsRandomUpgrade.Find("Text_ItemName").GetComponent<TMP_Text>().text = DataManager.instance.upgradeItems[i].name;
                letsRandomUpgrade.Find("Text_ItemInfo").GetComponent<TMP_Text>().text = DataManager.instance.upgradeItems[i].info;
                letsRandomUpgrade.Find("Text_ItemNextLevel").GetComponent<TMP_Text>().text = "";
            }
        }
    }
    

    /// <summary>
    /// Only a left click whose topmost UI hit carries the UI_Upgrade tag counts. That hit must be
    /// the card root under upgradeList, since its sibling index picks the item.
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
                if (gameObject.CompareTag("UI_Upgrade"))
                {
                    if (randomResults.Count > 0)
                    {
                        int index = gameObject.transform.GetSiblingIndex();

                        if (randomResults[index] is Weapon)
                        {
                            // A weapon gains a level. On its first pick it joins weaponSlots and
                            // its attack action starts.
                            Weapon weapon = (Weapon)randomResults[index];
                            weapon.cntLevel++;
                            if (!DataManager.instance.weaponSlots.Contains(weapon))
                            {
                                DataManager.instance.weaponSlots.Add(weapon);
                                weapon.attackAction?.Invoke();
                            }
                        }
                        else if (randomResults[index] is Synergy)
                        {
                            ((Synergy)randomResults[index]).weapon.stopAction?.Invoke();
                            // The base weapon was stopped just above. Marking it as a synergy
                            // keeps it out of later pools. The synergy then takes over that
                            // weapon's slot, found by id; the slot must exist, since FindIndex
                            // gives -1 otherwise.
                            Synergy synergy = (Synergy)randomResults[index];
                            synergy.weapon.isSynergy = true;
                            int weaponSlotsItemIndex = DataManager.instance.weaponSlots.FindIndex(item => item is Weapon && ((Weapon)item).id == synergy.weapon.id);
                            DataManager.instance.weaponSlots[weaponSlotsItemIndex] = synergy;
                            synergy.attackAction?.Invoke();
                        }
                        else if (randomResults[index] is Part)
                        {
                            // A part gains a level and joins partSlots on its first pick. Its
                            // equip action runs on every pick. The "nanoBot" part starts the HP
                            // recovery coroutine once, since the stored handle prevents a second
                            // start.
                            Part part = (Part)randomResults[index];
                            part.cntLevel++;
                            if (!DataManager.instance.partSlots.Contains(part))
                            {
                                DataManager.instance.partSlots.Add(part);
                            }
                            part.onEquipAction?.Invoke();
                            if (part.code == "nanoBot")
                            {
                                if (InGame_GameManager.instance.playerController.RecoverHP_Coroutine == null)
                                {
                                    InGame_GameManager.instance.playerController.RecoverHP_Coroutine = InGame_GameManager.instance.playerController.StartCoroutine(InGame_GameManager.instance.playerController.RecoverHP());
                                }
                            }
                        }
                        else if (randomResults[index] is UpgradeItem)
                        {
                            ((UpgradeItem)randomResults[index]).onClickItemAction?.Invoke();
                        }
                        // Redraws both the HUD and the pause slot rows before the pick count
                        // drops.
                        UI_inGameController.UpdateItemSlots();

                        upgradeCount--;
                    }
                    
                    // While picks are still owed, a fresh set is rolled; the last pick deactivates
                    // the panel, which runs OnDisable. This check runs even when no item was
                    // applied.
                    if(upgradeCount > 0)
                    {

                        RandomItems();
                    }
                    else
                    {

                        this.gameObject.SetActive(false);
                    }
                }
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
    public void KeyDown(KeyCode keyCode)
    {

    }
    public void KeyHold(KeyCode keyCode)
    {

    }
    public void KeyUp(KeyCode keyCode)
    {

    }
}
