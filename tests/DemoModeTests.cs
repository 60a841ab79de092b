/*
 * Checks the hidden demo-mode switch from start to finish. A trigger item and a controller are
 * built by hand, taps are counted until demo mode turns on, and turning it off is expected to load
 * the scene registered as "Blank" on the next frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The hidden demo-mode switch (eight taps on its trigger) and its way out.</summary>
public class DemoModeTests : EconomyTest
{
    [Fact]
    public void DemoMode_EightTapsOnTheTriggerTurnItOnAndTurningItOffLeavesForTheBlankScene()
    {
        StartGame();
        tk2dUIItem trigger = new GameObject("DemoTrigger").AddComponent<tk2dUIItem>();
        GameObject controllerObject = new GameObject("DemoModeController");
        // The object is kept inactive until the trigger is assigned, so the controller's
        // activation code already sees its trigger.
        controllerObject.SetActive(false);
        DemoModeController controller = controllerObject.AddComponent<DemoModeController>();
        controller.trigger = trigger;
        controllerObject.SetActive(true);

        // Seven taps leave the switch off, and only the eighth turns it on.
        for (int i = 0; i < 7; i++)
            trigger.SimulateClick();
        Assert.False(DemoModeController.IsDemoMode);
        trigger.SimulateClick();
        Assert.True(DemoModeController.IsDemoMode);

        bool blankLoaded = false;
        // The callback records that the Blank scene was loaded.
        SceneManager.RegisterScene("Blank", () => blankLoaded = true);
        controller.TurnOffDemoMode();
        FrameLoop.RunFrame();
        Assert.False(DemoModeController.IsDemoMode);
        Assert.True(blankLoaded);
    }
}
