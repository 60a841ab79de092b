// The start: does the host's part that Unity would do for the game. It builds what the first
// scene holds, registers how the "Main" scene is built, runs frames, taps once the loading
// screen asks for it, and prints what a player would see change. It exits by itself.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    private const int MaxLoadingFrames = 60 * 60;
    private const int PlayFrames = 60 * 40;

    public static int Main(string[] args)
    {
        PlayerPrefs.StoragePath = Path.Combine(AppContext.BaseDirectory, "save");
        Debug.MinimumLevel = LogType.Warning;

        LoadingManager loading = BuildLoadingScene();
        tk2dTextMesh loadingText = loading.loadingText;
        string touchText = Evmevan.Language.Get("ui_text_touchscreen", "Game");

        string shown = null;
        int frame = 0;
        while (loading != null && frame++ < MaxLoadingFrames)
        {
            FrameLoop.RunFrame();
            if (loadingText != null && loadingText.text != shown)
            {
                shown = loadingText.text;
                Console.WriteLine("[{0,5:0.00}s] loading screen: {1}", Time.time, shown);
                if (shown == touchText)
                {
                    Console.WriteLine("[{0,5:0.00}s] tap", Time.time);
                    FrameLoop.Tap(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
                }
            }
        }
        if (loading != null)
        {
            Console.WriteLine("The loading screen never asked for a tap.");
            return 1;
        }

        GameManager game = GameManager.Instance;
        Console.WriteLine("[{0,5:0.00}s] game started: {1}", Time.time, game.CurrentGameState);
        SaveGameSystem.Instance.OnGameSaved += () => Console.WriteLine("[{0,5:0.00}s] saved ({1} bytes)", Time.time, SaveGameSystem.Instance.LastSaveGameData.Length);

        // Play: a tap every 10 frames for the first 20 seconds, then idle; print what changes.
        string last = null;
        for (int i = 0; i < PlayFrames; i++)
        {
            if (i < 60 * 20 && i % 10 == 0)
            {
                FrameLoop.Tap(new Vector3(Screen.width / 2f, Screen.height / 3f, 0f));
            }
            FrameLoop.RunFrame();
            string now = string.Format("gold {0}, progress {1}, monsters killed {2}, crabs on the field {3}", ((BigNumber)PlayerSystem.Instance.Gold).ToGameDisplayString(true),
                (int)PlayerSystem.Instance.Progress, MonsterSystem.Instance.MonstersKilled, CreatureSpawnManager.Instance.allActiveCreatures.Count);
            if (now != last && (i % 60 == 0 || last == null))
            {
                Console.WriteLine("[{0,5:0.00}s] {1}", Time.time, last = now);
            }
        }

        Console.WriteLine("[{0,5:0.00}s] done: {1} frames, state {2}, {3} exceptions", Time.time, FrameLoop.Frame, game.CurrentGameState, FrameLoop.Exceptions.Count);
        return FrameLoop.Exceptions.Count == 0 ? 0 : 2;
    }

    /// <summary>
    /// The first scene: the game's version, its server settings and the loading screen with its
    /// camera. Objects are wired while inactive, so their Awake sees the scene's references.
    /// </summary>
    public static LoadingManager BuildLoadingScene()
    {
        if (!SceneManager.IsRegistered("Main"))
        {
            SceneManager.RegisterScene("Main", BuildMainScene);
        }
        GameObject settings = new GameObject("Settings");
        settings.SetActive(false);
        UnityJson.Populate("{\"versionNumber\":\"3.3.0\",\"versionCode\":330,\"saveVersionNumber\":59}", settings.AddComponent<GameVersion>());
        UnityJson.Populate("{\"serverSettings\":[{\"name\":\"Local\",\"server\":\"http://localhost:1337/parse/\",\"applicationId\":\"game\",\"dotNetKey\":\"local\"}]}", settings.AddComponent<ParseServerInitializer>());
        settings.SetActive(true);

        GameObject loadingObject = new GameObject("LoadingManager");
        loadingObject.SetActive(false);
        LoadingManager loading = loadingObject.AddComponent<LoadingManager>();
        loading.loadingCamera = new GameObject("LoadingCamera").AddComponent<Camera>();
        loading.minimumLoadingTime = 2f;
        SceneWiring.FillReferences(loading);
        loading.loadingText.gameObject.AddComponent<tk2dLocalizedFont>();
        loading.newVersionPopUp.gameObject.SetActive(false);
        // The two event fairies the loading screen flies while the faction event runs, hidden until then.
        loading.loadingEventFairies = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject fairy = new GameObject("LoadingEventFairy" + i);
            fairy.SetActive(false);
            fairy.transform.SetParent(loadingObject.transform, false);
            fairy.AddComponent<PathTweenLoop>().tweenObject = fairy;
            loading.loadingEventFairies[i] = fairy;
        }
        loadingObject.SetActive(true);
        return loading;
    }

    /// <summary>
    /// The "Main" scene, loaded additively by the loading screen (example/MainScene.cs).
    /// </summary>
    public static void BuildMainScene()
    {
        MainScene.Build();
    }
}
