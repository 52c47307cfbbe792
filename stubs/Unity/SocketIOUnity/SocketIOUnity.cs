// Stand-in for the SocketIOUnity package: a SocketIOClient.SocketIO with the blocking-style calls
// that the project's socket scripts use.
using Newtonsoft.Json.Linq;
using SocketIOClient;

public class SocketIOUnity : SocketIO
{
    public SocketIOUnity(string uri, SocketIOOptions options) : base(uri, options) { }

    public void Connect() => _ = ConnectAsync();
    public void Disconnect() => _ = DisconnectAsync();
    public void EmitStringAsJSON(string eventName, string json) => _ = EmitAsync(eventName, JToken.Parse(json));
}
