/*
 * Checks the local runner from Play.Runner, the camera, the background zones and the pause menu,
 * steering with Scenes.Do commands and counting frames of 0.02 s each. Positions are often set by
 * hand to jump straight to a spot on the level, and each check then waits a counted number of
 * frames.
 */
using UnityEngine;
using Xunit;

public class RunnerTests
{
    /// <summary>
    /// Finds a zone's SpriteRenderer through its object named "&lt;zone&gt; background".
    /// </summary>
    static SpriteRenderer Set(string name) => GameObject.Find(name + " background").GetComponent<SpriteRenderer>();

    [Fact]
    public void RunnerRunsTurnsAndJumpsFromTheGroundOnly()
    {
        var runner = Play.Runner();
        var body = runner.GetComponent<Rigidbody2D>();
        float x = runner.transform.position.x;
        Scenes.Do("down Right");
        Play.Frames(25);
        // 25 frames are 0.5 s, in which the runner must cover more than 4 units.
        Assert.True(runner.transform.position.x > x + 4);
        Assert.True(runner.facingRight && runner.transform.localScale.x > 0);
        Scenes.Do("up Right");
        Scenes.Do("down Left");
        // Two frames are enough to turn and flip the x scale.
        Play.Frames(2);
        Assert.True(!runner.facingRight && runner.transform.localScale.x < 0);
        Scenes.Do("up Left");

        foreach (var key in new[] { "Space", "W", "UpArrow" })
        {
            // 60 frames (1.2 s) let the runner land from the previous jump before the next key.
            Play.Frames(60);
            Scenes.Do("key " + key);
            Play.Frames(10);
            Assert.True(runner.transform.position.y > 1.5f, key);
            float rising = body.velocity.y;
            Scenes.Do("click Jump");
            Play.Frames(1);
            // A second jump in the air must add nothing: gravity alone takes about 9.81 × 0.02 ≈
            // 0.2 off the upward speed per frame, so the speed must drop.
            Assert.True(body.velocity.y < rising);
        }
    }

    [Fact]
    public void SpikesKillTheRunnerWhoComesBackAtItsSpawnTwoSecondsLater()
    {
        var runner = Play.Runner();
        var spawn = runner.transform.position;
        // Starts just short of the spikes and runs right until the sprite is hidden, for at most
        // 30 frames.
        runner.transform.position = new Vector3(27, 0.5f, 0);
        Scenes.Do("down Right");
        for (int i = 0; i < 30 && runner.GetComponent<SpriteRenderer>().enabled; i++)
            Play.Frames(1);
        float x = runner.transform.position.x;
        Assert.InRange(x, 28.5f, 29.5f);
        Assert.NotNull(GameObject.Find("deathFX(Clone)"));
        // 95 frames are 1.9 s, still inside the two seconds: the runner stays hidden and where it
        // died.
        Play.Frames(95);
        Assert.Equal(x, runner.transform.position.x);
        Assert.False(runner.GetComponent<SpriteRenderer>().enabled);
        // Ten more frames reach 2.1 s, by then the runner is back within 2 units of its spawn and
        // the camera with it.
        Play.Frames(10);
        Assert.True(runner.GetComponent<SpriteRenderer>().enabled);
        Assert.InRange(runner.transform.position.x, spawn.x, spawn.x + 2);
        Assert.InRange(Camera.main.transform.position.x, spawn.x, spawn.x + 2);
    }

    [Fact]
    public void CameraSnapsHoldsFollowsZoomsAndEasesBack()
    {
        var runner = Play.Runner();
        var camera = Camera.main;
        float x = runner.transform.position.x;
        Assert.Equal(x, camera.transform.position.x);
        runner.transform.position = new Vector3(x + 3, 0.5f, 0);
        Play.Frames(20);
        // A jump of 3 units without running leaves the camera where it was for 20 frames.
        Assert.Equal(x, camera.transform.position.x);

        Scenes.Do("down Right");
        Play.Frames(40);
        Assert.True(camera.transform.position.x > x + 1);
        // After 40 frames of running the camera follows but has not zoomed out yet, its size
        // staying at most about 5.
        Assert.True(camera.orthographicSize < 5.01f);
        Play.Frames(60);
        Assert.True(camera.orthographicSize > 7);
        Scenes.Do("up Right");
        // 150 frames (3 s) after stopping, the zoom eases back below 5.5 and the camera is within
        // 1 unit of the runner.
        Play.Frames(150);
        Assert.True(camera.orthographicSize < 5.5f);
        Assert.InRange(camera.transform.position.x - runner.transform.position.x, -1, 1);
    }

    [Fact]
    public void FirstZoneShowsAtOnceAndLaterOnesCrossFade()
    {
        var runner = Play.Runner();
        Assert.True(Set("sunny").enabled);
        Assert.False(Set("cave").enabled || Set("snowy").enabled);

        runner.transform.position = new Vector3(45, 0.5f, 0);
        // 75 frames are 1.5 s into the cave zone, where both backgrounds are expected near half
        // strength.
        Play.Frames(75);
        Assert.True(Set("cave").enabled);
        Assert.InRange(Set("cave").color.a, 0.4f, 0.6f);
        Assert.InRange(Set("sunny").color.a, 0.4f, 0.6f);

        // a zone entered during a fade takes it over with the progress kept
        runner.transform.position = new Vector3(95, 0.5f, 0);
        Play.Frames(2);
        Assert.InRange(Set("snowy").color.a, 0.4f, 0.6f);
        Play.Frames(75);
        // After a further 75 frames the snowy fade has finished at full alpha and the other two
        // zones are switched off.
        Assert.Equal(1f, Set("snowy").color.a);
        Assert.False(Set("sunny").enabled || Set("cave").enabled);
    }

    [Fact]
    public void PauseMutesContinuesAndQuits()
    {
        Play.Runner();
        Scenes.Do("click Pause");
        Assert.True(Play.Shown("pausePanel"));
        bool muted = AudioListener.pause;
        Scenes.Do("click Mute");
        Assert.Equal(!muted, AudioListener.pause);
        Scenes.Do("click Mute");
        Assert.Equal(muted, AudioListener.pause);
        Scenes.Do("click Continue");
        Assert.False(Play.Shown("pausePanel"));
        Scenes.Do("click Pause");
        Scenes.Do("click Quit");
        Assert.True(PlayerLoop.quit);
        // The flag is static, so it is cleared for the tests that run after.
        PlayerLoop.quit = false;
    }
}
