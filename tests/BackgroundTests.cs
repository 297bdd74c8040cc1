using UnityEngine;
using Xunit;

public class BackgroundTests
{
    static GameObject Zone(triggerBackgroundChange manager, triggerBackgroundChange.sceneTypes type, float x)
    {
        var zone = new GameObject(type.ToString());
        zone.transform.position = new Vector3(x, 0, 0);
        var box = zone.AddComponent<Collider2D>();
        box.size = new Vector2(10, 10);
        box.isTrigger = true;
        var trigger = zone.AddComponent<triggerBackground>();
        trigger.manager = manager;
        trigger.targetBackground = type;
        var set = new GameObject(type + " set");
        set.AddComponent<SpriteRenderer>();
        set.AddComponent<background>();
        return set;
    }

    [Fact]
    public void FirstZoneShowsAtOnceAndALaterOneCrossFadesOverThreeSeconds()
    {
        var manager = new GameObject("backgrounds").AddComponent<triggerBackgroundChange>();
        var sunny = Zone(manager, triggerBackgroundChange.sceneTypes.Sunny, 0);
        var cave = Zone(manager, triggerBackgroundChange.sceneTypes.Cave, 10);
        manager.sunnybackgrounds.Add(sunny);
        manager.cavebackgrounds.Add(cave);
        var body = new GameObject("body");
        body.AddComponent<Collider2D>();
        var rigidbody = body.AddComponent<Rigidbody2D>();
        rigidbody.gravityScale = 0;

        PlayerLoop.Frame();
        Assert.True(sunny.GetComponent<SpriteRenderer>().enabled);
        Assert.False(cave.GetComponent<SpriteRenderer>().enabled);

        body.transform.position = new Vector3(10, 0, 0);
        for (int i = 0; i < 75; i++)
            PlayerLoop.Frame();
        Assert.True(cave.GetComponent<SpriteRenderer>().enabled);
        Assert.InRange(cave.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
        Assert.InRange(sunny.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
        for (int i = 0; i < 80; i++)
            PlayerLoop.Frame();
        Assert.Equal(1f, cave.GetComponent<SpriteRenderer>().color.a);
        Assert.False(sunny.GetComponent<SpriteRenderer>().enabled);
        Object.Destroy(manager.gameObject);
    }
}
