using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void Title_loads_every_manager_then_a_key_opens_the_main_menu()
    {
        GameHost.Start();
        Play.Do("wait 0.05");
        Assert.Contains("Canvas/LoadingBar/Text_Percent:", GameHost.Show());
        string loaded = Play.Do("wait 1", "show");
        Assert.Contains("Canvas/Text_PressAnyKey: Press Any Key", loaded);
        Assert.Equal(1f, DialogueManager.instance.progress);

        Play.Do("key Space");
        Assert.Equal("Title2", GameObject.Find("Canvas/Background").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(GameObject.Find("BreakGlass").GetComponent<AudioSource>().isPlaying);
        string menu = Play.Do("wait 4", "show");
        Assert.Contains("scene: MainScene", menu);
        Assert.Contains("Canvas/Text_Gold: 10,000", menu);
        Play.NoExceptions();
    }
}
