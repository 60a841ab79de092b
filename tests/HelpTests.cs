/*
 * The test opens the help pop-up from the menu and checks the page it lays out: which header texts
 * appear and in what order, how many texts and sprites there are, and that the scroll area reaches
 * the lowest text.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HelpTests : ProgressionTest
{
    [Fact]
    public void Help_TheMenusHelpBuildsItsPageWithTheTopicsInOrderDownThePage()
    {
        StartGame();
        HelpPopUp help = AchievementTests.OpenFromMenu<HelpPopUp>();

        tk2dTextMesh[] texts = help.autoLayout.GetComponentsInChildren<tk2dTextMesh>();
        string[] headers = new[] { "crabs", "queens", "abilities", "mutations", "shop", "gems", "tournament", "skilltree", "numbers" }
            .Select(topic => Evmevan.Language.Get("help_" + topic + "_header", "Help")).ToArray();
        // Filtering keeps only header texts in page order, so the list must match both in presence
        // and in sequence.
        Assert.Equal(headers, texts.Select(t => t.text).Where(headers.Contains));
        Assert.Equal(25, texts.Length);
        Assert.Equal(9, help.autoLayout.GetComponentsInChildren<tk2dSprite>().Length);
        for (int i = 1; i < texts.Length; i++)
            Assert.True(texts[i].transform.localPosition.y < texts[i - 1].transform.localPosition.y);
        Assert.True(help.autoLayout.scrollableArea.ContentLength > -texts.Last().transform.localPosition.y);
        Assert.Empty(FrameLoop.Exceptions);
    }
}
