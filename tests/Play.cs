/*
 * Test helpers that run the game's scripts frame by frame on the test thread. The static
 * constructor points PlayerPrefs at a temp file and registers the scenes once. Server starts a
 * GameServer on a free port and aims Scenes.serverAddress at it, so it must run before Level,
 * which loads level 1. Runner instead aims at a port nobody listens on. Bot joins as a second
 * player over a WebSocket and records each message it gets. Race combines the server, the bot and
 * the level. The shared server field lets each new call stop the previous server.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using WebSocketSharp;
using Xunit;
using Object = UnityEngine.Object;

// drives the game's scripts through the example's scenes, as the example does
public static class Play
{
    /// <summary>
    /// Holds each message the bot received, in order. Every Bot call clears it.
    /// </summary>
    public static readonly ConcurrentQueue<string> botSaw = new ConcurrentQueue<string>();

    static Play()
    {
        // PlayerPrefs are saved to this fixed file in the temp directory.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "runner-tests-prefs.json");
        Scenes.Register();
    }

    /// <summary>
    /// Takes the first one found. Indexing throws if none is loaded.
    /// </summary>
    public static NetworkManager network => Object.FindObjectsOfType<NetworkManager>()[0];
    public static MainUIController ui => Object.FindObjectsOfType<MainUIController>()[0];
    public static PlayerController runner => InGamePanelController.player;
    public static bool Shown(string panel) => Scenes.panels.Exists(p => p.name == panel && p.activeInHierarchy);

    public static int FreePort()
    {
        // Port 0 lets the operating system pick an unused port, which is read back before the
        // listener is stopped.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            PlayerLoop.Frame();
    }

    // frames go on, with time for the network, until done or 10 s have passed
    public static void Until(Func<bool> done, string what)
    {
        // 2000 rounds with at least 5 ms sleep each give the 10 s limit. After that the assert
        // fails with the given message.
        for (int i = 0; i < 2000 && !done(); i++)
        {
            PlayerLoop.Frame();
            Thread.Sleep(5);
        }
        Assert.True(done(), what);
    }

    static GameServer server;

    public static void Wait(int milliseconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Waiting through Until keeps frames and network callbacks running during the pause.
        Until(() => clock.ElapsedMilliseconds > milliseconds, "wait");
    }

    public static GameServer Server(int players = 1, int countdown = 1000, int race = 2)
    {
        // Stops any earlier server so only one runs. On the first call the field is null.
        server?.Stop();
        int port = FreePort();
        server = new GameServer { players = players, countdown = countdown, race = race };
        server.Start(port);
        Scenes.serverAddress = "ws://127.0.0.1:" + port;
        return server;
    }

    public static void Level(string name = "ann")
    {
        PlayerPrefs.SetString("PlayerName", name);
        Application.LoadLevel(1);
        // the unloaded level's socket reports its close to the new one
        Thread.Sleep(50);
        // Throws away queued main-thread callbacks, such as the old socket's close, so they don't
        // run against the new level.
        while (DoOnMainThread.ExecuteOnMainThread.TryDequeue(out _)) { }
    }

    // a runner on the level with no server behind it, the race panel showing
    public static PlayerController Runner()
    {
        server?.Stop();
        server = null;
        Scenes.serverAddress = "ws://127.0.0.1:" + FreePort();
        Level();
        // The connection-lost panel shows that connecting to the empty port failed.
        Until(() => Shown("connectionLostPanel"), "no server");
        Object.FindObjectsOfType<PlayerSpawnerController>()[0].SpawnPlayer();
        ui.gameState = MainUIController.GameState.InGame;
        // With no server to start the race, the player is spawned by hand and the UI is switched
        // to InGame.
        ui.UpdateUIState();
        Frames(30);
        return runner;
    }

    // another player, who joins, answers the sync and tells what it saw
    public static WebSocket Bot(string name)
    {
        // Clearing first stops the wait below from matching a message left by an earlier bot.
        while (botSaw.TryDequeue(out _)) { }
        var bot = new WebSocket(Scenes.serverAddress);
        bot.OnMessage += (s, e) =>
        {
            botSaw.Enqueue(e.Data);
            float t = new JSONObject(e.Data).GetField("t").n;
            // Type 1 is answered with a join that carries the name at the origin. Type 6 is
            // answered with a type 1 reply carrying ts.
            if (t == 1)
                bot.Send("{\"t\":0,\"player\":{\"name\":\"" + name + "\",\"x\":0,\"y\":0}}");
            else if (t == 6)
                bot.Send("{\"t\":1,\"ts\":\"20261213120000000\"}");
        };
        bot.Connect();
        // Polls up to 500 × 10 ms = 5 s for a type 2 message, then returns whether or not one
        // came.
        for (int i = 0; i < 500 && !botSaw.ToArray().Any(m => m.StartsWith("{\"t\":2,")); i++)
            Thread.Sleep(10);
        return bot;
    }

    // a race with one other player, bob, on the track
    public static WebSocket Race(int race = 3)
    {
        // Two players: the bot and the level's own player, with a 1000 countdown.
        Server(2, 1000, race);
        var bot = Bot("bob");
        Level();
        Until(() => Shown("playingPanel") && runner != null, "race started");
        return bot;
    }
}
