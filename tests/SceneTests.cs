/*
 * Covers the title scene loaded with Application.LoadLevel(0) and a level from Play.Level: asking
 * for and storing the player name, objects kept across scene loads, a spinning decoration and
 * tiles that snap only in edit mode.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SceneTests
{
    [Fact]
    public void TitleAsksForANameOnFirstPlayThenRemembersIt()
    {
        PlayerPrefs.DeleteAll();
        // Points the server address at a free local port before the title loads.
        Scenes.serverAddress = "ws://127.0.0.1:" + Play.FreePort();
        Application.LoadLevel(0);
        Play.Frames(1);
        Assert.False(Scenes.OnScreen("Start"));
        Assert.True(Scenes.OnScreen("name"));
        Scenes.Do("click Start");
        // With no name typed, Start must not create a NetworkManager.
        Assert.Empty(Object.FindObjectsOfType<NetworkManager>());

        Scenes.Do("type name ann");
        Play.Frames(1);
        Scenes.Do("click Start");
        // The typed name is stored under "PlayerName", which the second load uses to skip the name
        // field.
        Assert.Equal("ann", PlayerPrefs.GetString("PlayerName"));
        Assert.Single(Object.FindObjectsOfType<NetworkManager>());

        Application.LoadLevel(0);
        Play.Frames(1);
        Assert.False(Scenes.OnScreen("name"));
        Assert.True(Scenes.OnScreen("Start"));
        Scenes.Do("click Quit");
        Assert.True(PlayerLoop.quit);
        PlayerLoop.quit = false;
    }

    [Fact]
    public void SoundAndDataAreKeptAcrossSceneLoads()
    {
        Application.LoadLevel(0);
        var sound = Object.FindObjectsOfType<SoundController>()[0];
        var data = Object.FindObjectsOfType<TrollFaceData>()[0];
        Play.Level();
        // The SoundController and TrollFaceData objects found in the title must still exist after
        // the level loads, while the title panel is gone.
        Assert.True(sound != null && data != null);
        Assert.Null(GameObject.Find("titlePanel"));
    }

    [Fact]
    public void DecorationSpins()
    {
        Play.Level();
        var spinner = GameObject.Find("spinner").transform;
        Play.Frames(50);
        // 50 frames are 1 s, so 90 degrees means a quarter turn per second, checked to two decimal
        // places.
        Assert.Equal(90, spinner.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void TilesSnapToHalfUnitsInTheEditorOnly()
    {
        Play.Level();
        var tile = GameObject.Find("ground tile").transform;
        tile.position = new Vector3(1.3f, 1.2f, 0.2f);
        PlayerLoop.EditorFrame();
        // An editor frame snaps each axis to the nearest half unit: 1.3 becomes 1.5, 1.2 becomes
        // 1, 0.2 becomes 0.
        Assert.Equal(new Vector3(1.5f, 1f, 0f), tile.position);
        Play.Frames(1);
        tile.position = new Vector3(1.3f, 1.2f, 0.2f);
        Play.Frames(1);
        // In play mode the same position is left unchanged.
        Assert.Equal(new Vector3(1.3f, 1.2f, 0.2f), tile.position);
    }
}
