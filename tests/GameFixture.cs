extern alias server;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using GameServer = server::Server.GameServer;
using World = server::Server.World;

/// <summary>
/// Starts the server stand-in in-process once, and the game from its first scene through the
/// engine stand-in, as the player program does, each time on a device (data folder) of its own
/// unless it restarts on the same one.
/// </summary>
public class GameFixture : IDisposable
{
    public GameServer Server { get; private set; }
    public List<string> Log { get; } = new List<string>();
    int requests_seen;
    readonly List<string> data_folders = new List<string>();

    /// <summary>The requests the server received since the game last started or MarkRequests was called.</summary>
    public List<string> Requests
    {
        get { return Server.Requests.Skip(requests_seen).ToList(); }
    }

    public void MarkRequests()
    {
        requests_seen = Server.Requests.Count;
    }

    public GameFixture()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Server = GameServer.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
        Engine.Logged += line => Log.Add(line);
    }

    /// <summary>
    /// Gives the server the world as world.txt and port.txt seed it, its players logged in today
    /// (no login bonus, daily chest or skipped days unless a test gives them), and returns it.
    /// </summary>
    public World ResetWorld()
    {
        Server.World = World.Load(Path.Combine(AppContext.BaseDirectory, "world.txt"), Path.Combine(AppContext.BaseDirectory, "port.txt"));
        Server.World.Players.ForEach(p => p.LastLoginDay = World.Clock("now") / 10000);
        return Server.World;
    }

    /// <summary>
    /// Starts the game anew: a fresh device (or the same one again), the statics of the game's
    /// scripts as a new run has them, and the first scene. An existing player's new device holds
    /// the seeded user id.
    /// </summary>
    public void StartGame(bool new_install = false, string player_id = null, bool same_device = false)
    {
        Engine.Reset();
        ResetGameStatics();
        Log.Clear();
        MarkRequests();
        Environment.SetEnvironmentVariable("GAME_PLAYER_ID", player_id);
        if (!same_device)
        {
            string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            data_folders.Add(data);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
            if (!new_install)
            {
                PlayerPrefs.SetString("CHECK_USER_ID", Server.World.Player.UserId);
            }
        }
        Engine.Start("CompanyLogo");
    }

    /// <summary>Starts the seeded player's game and runs it until the main screen is up.</summary>
    public void StartAtMainScreen(bool same_device = false)
    {
        StartGame(same_device: same_device);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "GameMain" && g.money_vc != null, 30), "the main screen did not open: " + string.Join("\n", Log));
        Engine.Run(1);
    }

    public bool RunUntil(Func<bool> done, float max_seconds)
    {
        for (float t = 0; t < max_seconds; t += 1f / 30f)
        {
            if (done())
            {
                return true;
            }
            Engine.Step();
        }
        return done();
    }

    /// <summary>The newest active component of that type, as the player program finds it.</summary>
    public T Find<T>() where T : Component
    {
        return Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).LastOrDefault(c => c != null);
    }

    /// <summary>Does what opens a window and returns the window.</summary>
    public T Open<T>(Action open) where T : Component
    {
        open();
        Engine.Run(0.5f);
        T view = Find<T>();
        Assert.True(view != null, typeof(T).Name + " did not open: " + string.Join("\n", Log));
        return view;
    }

    /// <summary>Types the name into the open name window and registers it; the window closes.</summary>
    public void Rename(string name)
    {
        Engine.Run(0.2f);
        RegisterNicknameVC vc = Find<RegisterNicknameVC>();
        vc.inputFieldName.text = name;
        vc.OnRegister();
        Assert.True(RunUntil(() => Find<RegisterNicknameVC>() == null, 10), "the name window did not close: " + string.Join("\n", Log));
    }

    /// <summary>The text of the game's message of that index, with its arguments filled in where given.</summary>
    public string Message(int idx, params object[] args)
    {
        string text = new Lang("Language/message", "message_1").getString("msg_" + idx);
        return args.Length == 0 ? text : string.Format(text, args);
    }

    /// <summary>The text of the message box that is open, or null.</summary>
    public string ShownMessage()
    {
        MessageVC box = Find<MessageVC>();
        return box == null ? null : box.textMessage.text;
    }

    /// <summary>Runs until a message box shows the game's message of that index (its text up to the first argument), and returns the box.</summary>
    public MessageVC WaitForMessage(int idx)
    {
        string text = Message(idx).Split("{0}")[0];
        Assert.True(RunUntil(() => ShownMessage() != null && ShownMessage().StartsWith(text), 20), "no message " + idx + ": " + ShownMessage() + "\n" + string.Join("\n", Log));
        return Find<MessageVC>();
    }

    /// <summary>Presses OK on the message box that is open.</summary>
    public void PressOk()
    {
        Find<MessageVC>().buttonOk.onClick.Invoke();
        Engine.Run(1);
    }

    // What a domain reload gives each run: every static field of the game's own types back to the value it had at the first start.
    static readonly Dictionary<FieldInfo, object> initial_statics = new Dictionary<FieldInfo, object>();

    static void ResetGameStatics()
    {
        if (initial_statics.Count == 0)
        {
            foreach (Type type in typeof(Global).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        initial_statics[field] = field.GetValue(null);
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> pair in initial_statics)
        {
            pair.Key.SetValue(null, pair.Value);
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        Server.Stop();
        foreach (string data in data_folders)
        {
            Directory.Delete(data, true);
        }
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
