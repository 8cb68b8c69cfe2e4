/*
 * Walks the title and main menu screens: loading up to the press-any-key prompt, the guide with
 * its item and character popups, the credits, the under-renovation popup, and the text that item
 * info builds for each level.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    const string Items = "Canvas/UI_SystemInfo/ScrollView_Item/Viewport/Content/";

    [Fact]
    public void Title_loads_every_manager_then_a_key_opens_the_main_menu_with_the_gold()
    {
        GameHost.Start();
        Play.Do("wait 0.05");
        // The loading bar is visible 0.05 seconds in; a second later it reads 100%, the prompt
        // shows and DialogueManager's progress is 1.
        Assert.Contains("Canvas/LoadingBar/Text_Percent:", GameHost.Show());
        string loaded = Play.Do("wait 1", "show");
        Assert.Contains("Canvas/Text_PressAnyKey: Press Any Key", loaded);
        Assert.Equal("100%", GameObject.Find("Canvas").transform.Find("LoadingBar/Text_Percent").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(1f, DialogueManager.instance.progress);

        Play.Do("key Space");
        // The key swaps in the Title2 background with a glass-break sound, and the main menu with
        // its 10,000 gold follows within four seconds.
        Assert.Equal("Title2", GameObject.Find("Canvas/Background").GetComponent<Image>().sprite.name);
        Assert.True(GameObject.Find("BreakGlass").GetComponent<AudioSource>().isPlaying);
        string menu = Play.Do("wait 4", "show");
        Assert.Contains("scene: MainScene", menu);
        Assert.Contains("Canvas/Text_Gold: 10,000", menu);
        Play.NoExceptions();
    }

    [Fact]
    public void Guide_lists_five_categories_and_opens_item_and_character_popups()
    {
        Play.ToMainMenu();
        string guide = Play.Do("click Canvas/Button_Guide", "show");
        Assert.Contains(Items + "Category(Clone)[4]/Text_Category: 각성 공용무기", guide);
        // Categories are indexed from 0, so [4] is the fifth and last.
        Assert.DoesNotContain("Category(Clone)[5]", guide);

        string weapon = Play.Do($"click {Items}Category(Clone)[1]/Buttons/Button(Clone)[2]", "show");
        Assert.Contains("Popup_Detail/Text_Name: 광선 포격기", weapon);
        Assert.Contains("Popup_Detail/Text_Info: 적을 3회 관통하는", weapon);
        // Each detail popup is closed with OK before the next one is opened.
        string synergy = Play.Do("click Canvas/UI_SystemInfo/Popup_Detail/Button_OK", $"click {Items}Category(Clone)[4]/Buttons/Button(Clone)[2]", "show");
        Assert.Contains("Popup_Detail/Text_Info: 적을 최대 13회 관통하는", synergy);

        string character = Play.Do("click Canvas/UI_SystemInfo/Popup_Detail/Button_OK", "click Canvas/UI_SystemInfo/Button_Menu_Charater",
            "click Canvas/UI_SystemInfo/ScrollView_Charater/Button_Character_Bellatrix", "show");
        // The character tab hides the item list.
        Assert.DoesNotContain(Items, character);
        Assert.Contains("Popup_Character_Detail/Text_Name: Bellatrix", character);

        string closed = Play.Do("click Canvas/UI_SystemInfo/Popup_Character_Detail/Button_OK", "click Canvas/UI_SystemInfo/Button_Exit", "show");
        Assert.DoesNotContain("UI_SystemInfo", closed);
        Play.NoExceptions();
    }

    [Fact]
    public void Credits_scroll_down_and_exit_and_the_renovation_popup_closes_on_a_key_or_after_3_seconds()
    {
        Play.ToMainMenu();
        Play.Do("click Canvas/Button_Credit", "wait 5");
        Scrollbar scrollbar = GameObject.Find("Canvas/UI_Credit/Scrollbar").GetComponent<Scrollbar>();
        // The scrollbar is near the middle after 5 seconds and has reached 0 by 11 seconds.
        Assert.InRange(scrollbar.value, 0.4f, 0.6f);
        Play.Do("wait 6");
        Assert.Equal(0f, scrollbar.value);
        Assert.DoesNotContain("UI_Credit", Play.Do("click Canvas/UI_Credit/Button_Exit", "show"));

        Assert.Contains("Popup_InRenovation", Play.Do("click Canvas/Button_Shop", "wait 2.9", "show"));
        // The popup still shows at 2.9 seconds and is gone by 3.1; opened from Manage, a Return
        // key closes it early.
        Assert.DoesNotContain("Popup_InRenovation", Play.Do("wait 0.2", "show"));
        Assert.DoesNotContain("Popup_InRenovation", Play.Do("click Canvas/Button_Manage", "key Return", "show"));
        Play.NoExceptions();
    }

    [Fact]
    public void Item_info_fills_in_its_numbers_in_each_format()
    {
        Play.ToMainMenu();
        DataManager data = DataManager.instance;
        // GetInfo fills each description with the item's number for the given level, in forms such
        // as a count, metres or a percentage.
        Assert.Equal("적을 3회 관통하는 투사체를 십자(+) 방향으로 발사", data.weapons[5].GetInfo(1));
        Assert.Equal("캐릭터를 중심으로 2m 내에 적을 둔화시키는 영역 생성", data.weapons[3].GetInfo(2));
        Assert.Equal("추가 체력 20% 획득", data.parts[0].GetInfo(1));
        Assert.Equal("이동속도 10% 증가 및 쿨타임 20% 감소", data.parts[4].GetInfo(2));
        Assert.Equal("캐릭터 주변의 경험치 및 아이템의 획득 범위 3m 증가", data.parts[7].GetInfo(3));
    }
}
