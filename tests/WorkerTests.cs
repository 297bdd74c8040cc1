/*
 * Starts a GameServer on a free port, connects a websocket-sharp WebSocket to it and hands that
 * socket with a join string to a Worker. DoWork must send the data on the socket: the test waits
 * up to 250 × 20 ms = 5 s for a message starting with {"t":2, that contains the name "Worker".
 */
using System.Threading;
using WebSocketSharp;
using Xunit;

public class WorkerTests
{
    [Fact]
    public void DoWorkSendsItsDataOnItsSocket()
    {
        int port = Play.FreePort();
        var server = new GameServer();
        server.Start(port);
        var socket = new WebSocket("ws://127.0.0.1:" + port);
        string joined = null;
        socket.OnMessage += (s, e) => { if (e.Data.StartsWith("{\"t\":2,")) joined = e.Data; };
        socket.Connect();
        var worker = new Worker { socket = socket, data = "{\"t\":0,\"player\":{\"name\":\"Worker\",\"x\":0,\"y\":0}}" };
        worker.DoWork();
        for (int i = 0; i < 250 && joined == null; i++)
            Thread.Sleep(20);
        socket.Close();
        server.Stop();
        Assert.Contains("\"name\":\"Worker\"", joined);
    }
}
