/*
 * Builds an item and character browser: at Start it fills a scroll view with five category blocks,
 * each a row of buttons made from DataManager's weapons, parts and synergies arrays, and each
 * button opens a shared detail popup filled from its entry. Weapons and synergies are split at
 * index 3, the first three going to the unique categories and the rest to the common ones.
 * Character buttons call Button_Character with an index. The menu buttons switch between the item
 * and character scroll views, and the OK buttons close the popups.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_SystemInfoController : MonoBehaviour
{
    /// <summary>
    /// Instantiated once per category; Load_Item expects children named Text_Category and Buttons,
    /// since Transform.Find returns null for a missing name and the following GetComponent call
    /// would throw.
    /// </summary>
    [SerializeField] private GameObject Prefab_Category;
    /// <summary>
    /// Instantiated once per entry; it needs children Item_Image and Item_Name and a Button
    /// component on its root.
    /// </summary>
    [SerializeField] private GameObject Prefab_Button;

    [SerializeField] private Transform item_Categories;

    [SerializeField] private GameObject scrollView_Item;
    [SerializeField] private GameObject scrollView_Charater;

    // Popup_Detail
    [Space(20)]
    [SerializeField] private GameObject Popup_Detail;
    [SerializeField] private Image Popup_Detail_Item_Image;
    [SerializeField] private TMP_Text Popup_Detail_Item_Text_Name;
    [SerializeField] private TMP_Text Popup_Detail_Item_Text_Info;
    [SerializeField] private Image Popup_Detail_Item_Button_Image;

    /// <summary>
    /// OK button tint for weapons, parts and characters; the synergy color below marks synergy
    /// entries.
    /// </summary>
    private Color32 Button_OK_defaultColor = new Color32(182, 230, 255, 255);
    private Color32 Button_OK_synergyColor = new Color32(255, 194, 194, 255);

    [Space(20)]
    [SerializeField] private GameObject Popup_Character_Detail;
    [SerializeField] private Image Popup_Character_Detail_Item_Image;
    [SerializeField] private TMP_Text Popup_Character_Detail_Item_Text_Name;
    [SerializeField] private TMP_Text Popup_Character_Detail_Item_Text_Info;
    [SerializeField] private Image Popup_Character_Detail_Item_Button_Image;

    private void Start()
    {
        Load_Item();
        // Sets the Scrollbar on the item view's second child to 1, the end of its range, after the
        // categories are added.
        scrollView_Item.transform.GetChild(1).GetComponent<Scrollbar>().value = 1;
    }

    /// <summary>
    /// Called only from Start; a second call would append another copy of every category, as
    /// nothing clears item_Categories.
    /// </summary>
    private void Load_Item()
    {
        // 고유무기
        Transform Category = Instantiate(Prefab_Category, item_Categories).transform;
        Category.Find("Text_Category").GetComponent<TMP_Text>().text = "고유무기";

        Transform buttons = Category.Find("Buttons");

        // Indices 0 to 2 form the unique weapons; the common loop below starts at 3, so weapons
        // needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            Transform button = Instantiate(Prefab_Button, buttons).transform;
            button.Find("Item_Image").GetComponent<Image>().sprite = DataManager.instance.weapons[i].sprite;
            button.Find("Item_Name").GetComponent<TMP_Text>().text = DataManager.instance.weapons[i].name;

            // A C# for loop shares one i across iterations, so a lambda capturing i would read its
            // value after the loop and every button here would open weapons[3]. Copying into index
            // gives each listener its own value.
            int index = i;
            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                Popup_Detail_Item_Image.sprite = DataManager.instance.weapons[index].sprite;
                Popup_Detail_Item_Text_Name.text = DataManager.instance.weapons[index].name;
                // Weapons and parts build their text with GetInfo(1), while synergies below read
                // their stored info field.
                Popup_Detail_Item_Text_Info.text = DataManager.instance.weapons[index].GetInfo(1);
                Popup_Detail_Item_Button_Image.color = Button_OK_defaultColor;

                Popup_Detail.SetActive(true);
            });
        }

        // 공용무기
        Category = Instantiate(Prefab_Category, item_Categories).transform;
        Category.Find("Text_Category").GetComponent<TMP_Text>().text = "공용무기";

        buttons = Category.Find("Buttons");

        // Starts where the unique loop stopped; with three or fewer weapons this category is
        // created with no buttons.
        for (int i = 3; i < DataManager.instance.weapons.Length; i++)
        {
            Transform button = Instantiate(Prefab_Button, buttons).transform;
            button.Find("Item_Image").GetComponent<Image>().sprite = DataManager.instance.weapons[i].sprite;
            button.Find("Item_Name").GetComponent<TMP_Text>().text = DataManager.instance.weapons[i].name;

            int index = i;
            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                Popup_Detail_Item_Image.sprite = DataManager.instance.weapons[index].sprite;
                Popup_Detail_Item_Text_Name.text = DataManager.instance.weapons[index].name;
                Popup_Detail_Item_Text_Info.text = DataManager.instance.weapons[index].GetInfo(1);
                Popup_Detail_Item_Button_Image.color = Button_OK_defaultColor;

                Popup_Detail.SetActive(true);
            });
        }

        // 공용부품
        Category = Instantiate(Prefab_Category, item_Categories).transform;
        Category.Find("Text_Category").GetComponent<TMP_Text>().text = "공용부품";

        buttons = Category.Find("Buttons");

        // Parts have no split, so every entry lands in this one category.
        for (int i = 0; i < DataManager.instance.parts.Length; i++)
        {
            Transform button = Instantiate(Prefab_Button, buttons).transform;
            button.Find("Item_Image").GetComponent<Image>().sprite = DataManager.instance.parts[i].sprite;
            button.Find("Item_Name").GetComponent<TMP_Text>().text = DataManager.instance.parts[i].name;

            int index = i;
            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                Popup_Detail_Item_Image.sprite = DataManager.instance.parts[index].sprite;
                Popup_Detail_Item_Text_Name.text = DataManager.instance.parts[index].name;
                Popup_Detail_Item_Text_Info.text = DataManager.instance.parts[index].GetInfo(1);
                Popup_Detail_Item_Button_Image.color = Button_OK_defaultColor;

                Popup_Detail.SetActive(true);
            });
        }

        // 각성 고유무기
        Category = Instantiate(Prefab_Category, item_Categories).transform;
        Category.Find("Text_Category").GetComponent<TMP_Text>().text = "각성 고유무기";

        buttons = Category.Find("Buttons");

        for (int i = 0; i < 3; i++)
        {
            Transform button = Instantiate(Prefab_Button, buttons).transform;
            button.Find("Item_Image").GetComponent<Image>().sprite = DataManager.instance.synergies[i].sprite;
            button.Find("Item_Name").GetComponent<TMP_Text>().text = DataManager.instance.synergies[i].name;

            int index = i;
            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                Popup_Detail_Item_Image.sprite = DataManager.instance.synergies[index].sprite;
                Popup_Detail_Item_Text_Name.text = DataManager.instance.synergies[index].name;
                Popup_Detail_Item_Text_Info.text = DataManager.instance.synergies[index].info;
                // The synergy tint sets these popups apart from plain items.
                Popup_Detail_Item_Button_Image.color = Button_OK_synergyColor;

                Popup_Detail.SetActive(true);
            });
        }

        // 각성 공용무기
        Category = Instantiate(Prefab_Category, item_Categories).transform;
        Category.Find("Text_Category").GetComponent<TMP_Text>().text = "각성 공용무기";

        buttons = Category.Find("Buttons");

        // Same index-3 split as the weapons, giving synergies a unique and a common category.
        for (int i = 3; i < DataManager.instance.synergies.Length; i++)
        {
            Transform button = Instantiate(Prefab_Button, buttons).transform;
            button.Find("Item_Image").GetComponent<Image>().sprite = DataManager.instance.synergies[i].sprite;
            button.Find("Item_Name").GetComponent<TMP_Text>().text = DataManager.instance.synergies[i].name;

            int index = i;
            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                Popup_Detail_Item_Image.sprite = DataManager.instance.synergies[index].sprite;
                Popup_Detail_Item_Text_Name.text = DataManager.instance.synergies[index].name;
                Popup_Detail_Item_Text_Info.text = DataManager.instance.synergies[index].info;
                Popup_Detail_Item_Button_Image.color = Button_OK_synergyColor;

                Popup_Detail.SetActive(true);
            });
        }
    }

    public void Button_Menu_Item()
    {
        // Exactly one scroll view stays active; Button_Menu_Charater below is the mirror image.
        scrollView_Item.SetActive(true);
        scrollView_Charater.SetActive(false);
    }

    public void Button_Menu_Charater()
    {
        scrollView_Item.SetActive(false);
        scrollView_Charater.SetActive(true);
    }

    public void Button_Character(int index)
    {
        // index must lie within characters or this throws; the popup shows manage_Standing_Illust
        // rather than an item sprite.
        Popup_Character_Detail_Item_Image.sprite = DataManager.instance.characters[index].manage_Standing_Illust;
        Popup_Character_Detail_Item_Text_Name.text = DataManager.instance.characters[index].name;
        Popup_Character_Detail_Item_Text_Info.text = DataManager.instance.characters[index].info;
        Popup_Character_Detail_Item_Button_Image.color = Button_OK_defaultColor;

        Popup_Character_Detail.SetActive(true);
    }

    public void Button_Popup_Detail_OK()
    {
        // Hides only the popup; its fields keep the last entry until a button rewrites them.
        Popup_Detail.SetActive(false);
    }

    public void Button_Popup_Character_Detail_OK()
    {
        Popup_Character_Detail.SetActive(false);
    }

    public void Button_Exit()
    {
        // Deactivates the whole panel without closing either popup, so their active state stays as
        // it was.
        this.gameObject.SetActive(false);
    }
}
