/*
 * Holds a socket and a message; DoWork sends the message asynchronously, and RequestStop only sets
 * a flag.
 */
using WebSocketSharp;
public class Worker
{
    public WebSocket socket;
    public string data;
    private volatile bool _shouldStop;
    public void DoWork()
    {
        socket.SendAsync(data, null);
    }

    public void RequestStop()
    {
        _shouldStop = true;
    }
}
