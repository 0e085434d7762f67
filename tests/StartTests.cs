using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : ServerTest
{
    [Fact]
    public void StartShowsTheLoadingScreenThenTheHangarOnline()
    {
        Scenes.Register();
        new GameObject("GameLauncher", typeof(GameLauncher));
        Engine.Run(0.06f);
        Assert.Contains("LOADING", Engine.VisibleTexts());
        Engine.Run(3);

        var texts = Engine.VisibleTexts();
        Assert.DoesNotContain("LOADING", texts);
        Assert.Contains("Lv. 1", texts);
        Assert.Contains("Not active", texts);
        Assert.Contains("Enter your name", texts);
        Assert.True(DataBasePing.IsOnline);
        Assert.Equal(Color.green, HangarTests.Find<HungarTopBarNameField>().transform.Find("Online").GetComponent<Image>().color);
    }
}
