using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HelpTests : GameTest
{
    [Fact]
    public void Help_BuildsItsPageWithTheTopicsInOrderDownThePage()
    {
        // The scene's banner prefab, as a prefab file outside the game's resources.
        string banner = Path.Combine(Path.GetTempPath(), "help-banner-" + Guid.NewGuid().ToString("N"));
        File.WriteAllText(banner + ".json", "{\"type\":\"GameObject\",\"value\":{}}");
        GameObject page = new GameObject("HelpPopUp");
        page.SetActive(false);
        HelpPopUp help = page.AddComponent<HelpPopUp>();
        help.bannerPrefabPath = Path.GetRelativePath(Resources.RootPath, banner);
        SceneWiring.FillReferences(help);
        foreach (var list in typeof(HelpPopUp).GetFields().Where(f => f.FieldType == typeof(tk2dSpriteData[])))
            list.SetValue(help, new[] { new tk2dSpriteData(null, list.Name) });
        page.SetActive(true);
        FrameLoop.RunFrame();
        File.Delete(banner + ".json");

        tk2dTextMesh[] texts = help.autoLayout.GetComponentsInChildren<tk2dTextMesh>();
        string[] headers = new[] { "crabs", "queens", "abilities", "mutations", "shop", "gems", "tournament", "skilltree", "numbers" }
            .Select(topic => Evmevan.Language.Get("help_" + topic + "_header", "Help")).ToArray();
        Assert.Equal(headers, texts.Select(t => t.text).Where(headers.Contains));
        Assert.Equal(25, texts.Length);
        Assert.Equal(9, help.autoLayout.GetComponentsInChildren<tk2dSprite>().Length);
        for (int i = 1; i < texts.Length; i++)
            Assert.True(texts[i].transform.localPosition.y < texts[i - 1].transform.localPosition.y);
        Assert.True(help.autoLayout.scrollableArea.ContentLength > -texts.Last().transform.localPosition.y);
    }
}
