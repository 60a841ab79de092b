/*
 * Builds the loading scene and waits, up to 30 seconds of frames, for the touch prompt, then
 * checks the bar is full, a save data version is set and the game is still loading; a tap then
 * starts play, removes the loading scene and writes a save.
 */
using Evmevan;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void Start_LoadsFillsTheBarAndATapStartsTheGame()
    {
        LoadingManager loading = Program.BuildLoadingScene();
        string touchText = Language.Get("ui_text_touchscreen", "Game");

        Assert.True(FrameLoop.RunUntil(() => loading.loadingText.text == touchText, 60 * 30));
        Assert.Equal(1f, loading.loadingBarSprite.clipTopRight.x);
        Assert.True(SaveGameSystem.Instance.CurrentGameDataVersion > 0);
        Assert.Equal(GameManager.GameState.Loading, GameManager.Instance.CurrentGameState);

        Tap();
        FrameLoop.RunFrames(2);

        // Unity overloads == so a destroyed object compares equal to null, which shows the loading
        // scene was removed.
        Assert.True(loading == null);
        Assert.Equal(GameManager.GameState.Playing, GameManager.Instance.CurrentGameState);
        Assert.False(string.IsNullOrEmpty(SaveGameSystem.Instance.LastSaveGameData));
    }
}
