/*
 * Drives the game against a server made by Play.Server and bot connections from Play.Bot, stepping
 * frames by hand and polling with Play.Until until a condition holds or the named wait fails. The
 * tests read runners by object name and by the "Player" tag, panels through Play.Shown, and
 * messages the bot received through Play.botSaw. Bot positions go out as JSON strings through the
 * bot's Send, and a test waits on the results of those messages rather than on fixed frame counts
 * where the server's timing matters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class NetworkTests
{
    /// <summary>
    /// The object named "1" is the bot's runner; the first test checks that its name text reads
    /// "bob" after Play.Bot("bob").
    /// </summary>
    static GameObject Bob => GameObject.Find("1");
    /// <summary>
    /// Counts every object tagged "Player", so the local runner and each remote runner all add one.
    /// </summary>
    static int Runners => GameObject.FindGameObjectsWithTag("Player").Length;

    [Fact]
    public void JoiningSpawnsTheRunnerAndRemoteRunnersForThoseAlreadyIn()
    {
        Play.Server(players: 3);
        Play.Bot("bob");
        Play.Level("ann");
        Play.Frames(1);
        // One frame is enough for the connecting panel to appear, before any join has finished.
        Assert.True(Play.Shown("connectingPanel"));
        Play.Until(() => Play.runner != null && Bob != null, "joined");
        // Any of the three starting x values 0, 1 and 2 is accepted.
        Assert.Contains(Play.runner.transform.position.x, new[] { 0f, 1f, 2f });
        Assert.Same(Play.runner.transform, Play.network.player);
        Assert.Same(Play.runner.transform, MultiBotCameraController.player);
        Assert.Equal("bob", Bob.GetComponent<NetworkPlayerController>().nameText.text);
        Assert.Equal(2, Runners);
        // The bot must have received a message that carries the local player's name "ann".
        Assert.Contains(Play.botSaw, m => m.Contains("\"name\":\"ann\""));
    }

    [Fact]
    public void LobbyListsPlayersWhoJoinLater()
    {
        Play.Server(players: 3);
        Play.Level();
        // Seeding the text makes the later check prove that the list was written afresh: the
        // result must be exactly "bob\n", not "from before" with bob appended.
        Play.ui.waitingForNewPlayersPanel.waitingText.text = "from before";
        Play.Until(() => Play.Shown("waitingForPlayersPanel"), "waiting");
        Play.Bot("bob");
        Play.Until(() => GameObject.Find("2") != null, "bob's runner");
        Assert.Equal("bob\n", Play.ui.waitingForNewPlayersPanel.waitingText.text);
    }

    [Fact]
    public void SyncLeadsToACountdownThenTheRace()
    {
        Play.Server(players: 1, countdown: 2000);
        Play.Level();
        var shown = new List<string>();
        // Records each distinct countdown text while the starting panel is up, in the order first
        // seen, until the playing panel shows.
        Play.Until(() =>
        {
            string text = Play.ui.startingGamePanelController.countdownText.text;
            if (Play.Shown("startingGamePanel") && !shown.Contains(text))
                shown.Add(text);
            return Play.Shown("playingPanel");
        }, "race");
        // the text stops changing with one second left
        Assert.Equal(new[] { "", "GAME\nSTARTING\nGET READY\n2", "GAME\nSTARTING\nGET READY\n1" }, shown);
        // Transmitting must be on once the race has begun.
        Assert.True(Play.network.transmit);
    }

    [Fact]
    public void RacePanelShowsTheFurthestDistanceAndPlacesTheMarkers()
    {
        var bob = Play.Race();
        var panel = Play.ui.inGamePanel;
        Scenes.Do("down Right");
        // 25 frames of 0.02 s are half a second of running right; the x reached is the furthest
        // point.
        Play.Frames(25);
        float furthest = Play.runner.transform.position.x;
        Scenes.Do("up Right");
        Scenes.Do("down Left");
        Play.Frames(10);
        Scenes.Do("up Left");
        // Walking back left for 10 frames must not lower the shown distance, which stays the
        // furthest x with no decimals and an "m", e.g. 5.4 becomes "5m".
        Assert.Equal(furthest.ToString("F0") + "m", panel.distanceText.text);

        bob.Send("{\"t\":2,\"x\":50,\"y\":0.5}");
        Play.Frames(2);
        float x = Play.runner.transform.position.x;
        // Both checks use the mapping -195 + 2 × x: bob's reported x of 50 gives -195 + 100 = -95,
        // and a local runner at x 3 would sit at -189. The local marker is compared within 0.01
        // because its x is a float from movement.
        Play.Until(() => panel.playerMarkers[0].transform.localPosition.x == -95
            && Mathf.Abs(panel.playerMarker.localPosition.x - (-195 + x * 2)) < 0.01f, "markers " + panel.playerMarkers[0].transform.localPosition.x + " " + panel.playerMarker.localPosition.x + " " + x);
    }

    [Fact]
    public void RemoteRunnersFollowTheServersPositions()
    {
        var bob = Play.Race();
        for (int i = 0; i <= 10; i++)
        {
            // Sends x from 10 down to 0, eleven positions, with 100 ms of real time and 5 frames
            // after each so both the network and the frame loop move on.
            bob.Send("{\"t\":2,\"x\":" + (10 - i) + ",\"y\":0.5}");
            System.Threading.Thread.Sleep(100);
            Play.Frames(5);
        }
        Play.Until(() => Bob.transform.position.x < 9 && Bob.GetComponent<Animator>().GetBool("Moving"), "moving");
        // Every position sent is lower than the last, and the runner is expected to face left,
        // shown by an x scale of -1.
        Assert.Equal(-1, Bob.transform.localScale.x);
        Assert.True(Bob.GetComponent<Animator>().GetBool("Grounded"));
    }

    [Fact]
    public void APlayerWhoLeavesLosesTheirRunner()
    {
        Play.Server(players: 3);
        var bob = Play.Bot("bob");
        Play.Level();
        Play.Until(() => Bob != null, "bob's runner");
        bob.Close();
        // Closing the bot's socket must remove its runner, leaving only the local one.
        Play.Until(() => Bob == null, "bob gone");
        Assert.Equal(1, Runners);
    }

    [Fact]
    public void RaceEndShowsTheResultsInTheServersOrder()
    {
        var bob = Play.Race(race: 2);
        bob.Send("{\"t\":2,\"x\":50,\"y\":0.5}");
        // the server closes right after the results, before a frame has handled them
        for (int i = 0; i < 500 && !Play.botSaw.Any(m => m.StartsWith("{\"t\":10,")); i++)
            System.Threading.Thread.Sleep(10);
        // Gives the server's close time to arrive, so the single frame below handles the results
        // and the closed connection together.
        System.Threading.Thread.Sleep(500);
        Play.Frames(1);
        // The results must win over the closed connection: the end panel is shown and the
        // connection-lost panel is not.
        Assert.True(Play.Shown("endOfGamePanel") && !Play.Shown("connectionLostPanel"));
        var results = Object.FindObjectsOfType<GameOverPanelController>()[0].resultsText.text;
        // Bob's reported 50 m comes first; ann's distance depends on the local run, so only the
        // prefix is checked.
        Assert.StartsWith("Race Over!\nResults\n1: bob 50m\n2: ann ", results);
        Assert.Equal(0, Runners);
        Assert.False(Play.network.transmit);
    }

    [Fact]
    public void RestartShowsTheRatingOnceThenReconnects()
    {
        // Clearing the stored preferences makes this the first restart, so the rating popup is
        // due.
        PlayerPrefs.DeleteAll();
        Play.Server(players: 1, race: 1);
        Play.Level();
        Play.Until(() => Play.Shown("endOfGamePanel"), "results");
        Play.Wait(1500);
        Scenes.Do("click Restart");
        // The first Restart only brings up the rating popup over the results.
        Assert.True(Play.Shown("ratingPopup") && Play.Shown("endOfGamePanel"));
        Play.Frames(1);
        // After one frame a second Restart goes ahead: the popup is gone and the furthest distance
        // is reset to 0.
        Scenes.Do("click Restart");
        Assert.False(Play.Shown("ratingPopup"));
        Assert.Equal(0, Play.ui.inGamePanel.furthestTravled);
        Play.Until(() => Play.Shown("startingGamePanel"), "next race");
    }

    [Fact]
    public void LostConnectionShowsItsPanelAndConnectRetriesUnderTheTypedName()
    {
        var server = Play.Server(players: 3);
        Play.Level();
        Play.Until(() => Play.Shown("waitingForPlayersPanel") && Play.runner != null, "lobby");
        server.Stop();
        Play.Until(() => Play.Shown("connectionLostPanel"), "connection lost");
        // Losing the connection must also remove every runner.
        Assert.Equal(0, Runners);

        Play.Server(players: 3);
        Play.Bot("bob");
        // Points the manager at the new server, since the address typed into Connect is not
        // changed here.
        Play.network.serverAddress = Scenes.serverAddress;
        Scenes.Do("type name zed");
        Scenes.Do("click Connect");
        // The rejoin is proven by the bot seeing the newly typed name "zed".
        Play.Until(() => Play.botSaw.Any(m => m.Contains("\"name\":\"zed\"")), "zed joined");
    }

    [Fact]
    public void RemoteRunnerWaitsForFourPositionsStopsShortAndDropsABacklog()
    {
        Play.Runner();
        // Makes a remote runner at the origin from the manager's prefab, runs one frame so its
        // Start has run, then queues positions x = 0, 1, … positions - 1, each with 0.1.
        NetworkPlayerController Remote(int positions)
        {
            var made = ((GameObject)Object.Instantiate(Play.network.networkPlayerPrefab, Vector3.zero, Quaternion.identity)).GetComponent<NetworkPlayerController>();
            Play.Frames(1);
            for (int x = 0; x < positions; x++)
                made.AddPositionUpdate(new Vector2(x, 0.5f), 0.1f);
            return made;
        }

        var remote = Remote(3);
        Play.Frames(10);
        // With only three positions queued, ten frames leave the runner at x 0.
        Assert.Equal(0, remote.transform.position.x);
        remote.AddPositionUpdate(new Vector2(3, 0.5f), 0.1f);
        Play.Frames(6);
        // After the fourth position, six frames of 0.02 s cover 0.12 s, a little over one 0.1
        // interval, and the runner is expected at x 1.
        Assert.Equal(1, remote.transform.position.x);
        Play.Frames(20);
        // Twenty more frames take it to x 3, the last position queued, and no further.
        Assert.Equal(3, remote.transform.position.x);

        var behind = Remote(10);
        Play.Frames(11);
        // With ten positions queued, eleven frames (0.22 s) find the runner already at x 6 rather
        // than near x 2.
        Assert.Equal(6, behind.transform.position.x);
    }
}
