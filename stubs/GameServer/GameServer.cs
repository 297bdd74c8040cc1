// Stand-in for the game's server, not the server itself: it plays the race protocol that
// NetworkManager speaks (lobby, sync, countdown, position updates, results) on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

public class GameServer
{
    public int players = 2, countdown = 3000, race = 60, tick = 100;
    readonly object gate = new object();
    readonly BlockingCollection<Action<WebSocketSessionManager>> outbox = new BlockingCollection<Action<WebSocketSessionManager>>();
    WebSocketServer server;
    Game current = new Game();
    int lastUid;

    class Player
    {
        public string id, uid, name;
        public float x, y, mx;
        public bool synced;
        public object Info => new { uid, name, x, y };
    }

    class Game
    {
        public List<Player> players = new List<Player>();
        public bool pastLobby, started, ended;
    }

    class Session : WebSocketBehavior
    {
        public GameServer owner;
        protected override void OnOpen() => Send("{\"t\":1}");
        protected override void OnMessage(MessageEventArgs e) => owner.Receive(ID, JObject.Parse(e.Data));
        protected override void OnClose(CloseEventArgs e) => owner.Leave(ID);
    }

    public static void Main(string[] args)
    {
        var options = new Dictionary<string, int> { ["--port"] = 8080, ["--players"] = 2, ["--countdown"] = 3000, ["--race"] = 60, ["--tick"] = 100 };
        for (int i = 0; i + 1 < args.Length; i += 2)
            options[args[i]] = int.Parse(args[i + 1]);
        var server = new GameServer { players = options["--players"], countdown = options["--countdown"], race = options["--race"], tick = options["--tick"] };
        server.Start(options["--port"]);
        Console.WriteLine("listening on ws://127.0.0.1:" + options["--port"]);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start(int port)
    {
        server = new WebSocketServer("ws://127.0.0.1:" + port);
        server.AddWebSocketService<Session>("/", s => s.owner = this);
        server.Start();
        new Thread(Deliver) { IsBackground = true }.Start();
    }

    public void Stop() => server.Stop();

    // one thread sends everything in order, so that no lock of the game is held while the
    // socket library takes its own; a connection that is already gone is passed over
    void Send(Player to, object message)
    {
        string json = JsonConvert.SerializeObject(message);
        outbox.Add(s => s.SendTo(json, to.id));
    }

    void Deliver()
    {
        foreach (var act in outbox.GetConsumingEnumerable())
        {
            try { act(server.WebSocketServices["/"].Sessions); }
            catch (InvalidOperationException) { }
        }
    }

    void Receive(string id, JObject message)
    {
        lock (gate)
        {
            int t = (int)message["t"];
            if (t == 0)
                Join(id, (string)message["player"]["name"]);
            Game game = Games().FirstOrDefault(g => g.players.Any(p => p.id == id));
            Player player = game?.players.First(p => p.id == id);
            if (t == 1 && player != null)
            {
                player.synced = true;
                Console.WriteLine("sync " + player.uid);
                StartWhenSynced(game);
            }
            else if (t == 2 && player != null)
            {
                player.x = (float)message["x"];
                player.y = (float)message["y"];
                player.mx = Math.Max(player.mx, player.x);
            }
        }
    }

    readonly List<Game> running = new List<Game>();
    IEnumerable<Game> Games() => running.Concat(new[] { current });

    void Join(string id, string name)
    {
        // a game past its lobby is left to run; the joiner waits for the next one
        if (current.pastLobby)
        {
            if (!current.ended)
                running.Add(current);
            current = new Game();
        }
        var player = new Player { id = id, uid = (++lastUid).ToString(), name = name };
        current.players.Add(player);
        Console.WriteLine("join " + name + " as " + player.uid);
        Send(player, new { t = 2, player.uid, players = current.players.Select(p => p.Info) });
        foreach (var other in current.players.Where(p => p != player))
            Send(other, new { t = 8, player = player.Info });
        if (current.players.Count < players)
            Send(player, new { t = 4 });
        else
        {
            current.pastLobby = true;
            foreach (var p in current.players)
                Send(p, new { t = 6 });
        }
    }

    void StartWhenSynced(Game game)
    {
        if (game.started || !game.pastLobby || game.players.Any(p => !p.synced))
            return;
        game.started = true;
        Console.WriteLine("start in " + countdown + " ms: " + string.Join(", ", game.players.Select(p => p.name)));
        foreach (var p in game.players)
            Send(p, new { t = 7, d = countdown });
        new Thread(() => Race(game)) { IsBackground = true }.Start();
    }

    void Race(Game game)
    {
        Thread.Sleep(countdown);
        DateTime end = DateTime.Now.AddSeconds(race);
        while (DateTime.Now < end)
        {
            lock (gate)
                foreach (var p in game.players)
                    Send(p, new { t = 3, players = game.players.Select(o => o.Info) });
            Thread.Sleep(tick);
        }
        List<Player> racers;
        lock (gate)
        {
            game.ended = true;
            running.Remove(game);
            racers = game.players.OrderByDescending(p => p.mx).ToList();
            Console.WriteLine("end: " + string.Join(", ", racers.Select(p => p.name + " " + p.mx.ToString("F0") + "m")));
            foreach (var p in racers)
                Send(p, new { t = 10, players = racers.Select(o => new { o.uid, o.name, o.mx }) });
        }
        foreach (var p in racers)
            outbox.Add(s => s.CloseSession(p.id));
    }

    void Leave(string id)
    {
        lock (gate)
        {
            Game game = Games().FirstOrDefault(g => g.players.Any(p => p.id == id));
            if (game == null || game.ended)
                return;
            Player player = game.players.First(p => p.id == id);
            game.players.Remove(player);
            Console.WriteLine("leave " + player.uid);
            foreach (var p in game.players)
                Send(p, new { t = 9, player.uid });
            StartWhenSynced(game);
        }
    }
}
