/*
 * Keeps a demo-mode flag in PlayerPrefs (1 on, 0 off) and reads it through the static IsDemoMode.
 * TriggerClickHandler counts clicks on the trigger item, while Update resets the count once more
 * than a second passes after the last click. Eight quick clicks therefore turn demo mode on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoModeController : MonoBehaviour
{
    private const int TRIGGER_ON_COUNT = 8;

    public tk2dUIItem trigger;
    public ShopMenuList shopMenuList;
    public bool forceTurnOnDemoMode;

    float lastTriggerClickTime;
    int triggerClickCount;

    public static bool IsDemoMode
    {
        get
        {
            return PlayerPrefs.GetInt("DEMO_MODE_ON", 0) == 1;
        }
    }

    void Awake()
    {
        Destroy(gameObject);

        if (forceTurnOnDemoMode)
            TurnOnDemoMode();

        if (trigger != null)
            trigger.OnClick += TriggerClickHandler;
    }

    void Update()
    {
        // For example, clicks at 1.0s and 2.5s leave the count at 1, because the gap is over one
        // second.
        if (lastTriggerClickTime + 1 < Time.time)
            triggerClickCount = 0;
    }

    void TriggerClickHandler()
    {
        triggerClickCount++;
        lastTriggerClickTime = Time.time;

        if (triggerClickCount >= TRIGGER_ON_COUNT)
            TurnOnDemoMode();
    }

    void TurnOnDemoMode()
    {
        PlayerPrefs.SetInt("DEMO_MODE_ON", 1);
    }

    public void TurnOffDemoMode()
    {
        PlayerPrefs.SetInt("DEMO_MODE_ON", 0);

        SceneManager.LoadScene("Blank");
    }
}
