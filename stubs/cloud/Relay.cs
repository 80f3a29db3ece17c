// Stand-in for the cloud relay between the home server and the phone app. The home server keeps
// one WebSocket here: TransferAuth first, then heartbeats, answered with the number of connected
// app clients. A person acts as the app through plain HTTP (routes /app/... in CloudStubApp):
// frames sent to the server, its answers, and the frames it sent on its own
// (TransferUpdateWidgetIDs, TransferPushNotification).
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CloudStub;

public class Relay
{
    /// <summary>The frames the home server answers, with the token they came with.</summary>
    static readonly string[] Answered = { "TransferGetPage", "TransferGetWidget", "TransferAlexaDiscoverGet", "TransferAlexaInfoRequest", "TransferAuthLocalUserRequest" };
    /// <summary>Umlauts stay readable in what a person reads back.</summary>
    public static readonly JsonSerializerOptions Readable = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly SemaphoreSlim sendLock = new(1, 1);
    readonly ConcurrentDictionary<string, TaskCompletionSource<JsonNode>> waiting = new();
    readonly List<JsonNode> received = new();
    WebSocket server;
    string token, customer;
    JsonNode statusInformations;
    int connections, heartbeats;
    DateTime? lastHeartbeat;

    /// <summary>Phone apps online, reported with every heartbeat response.</summary>
    public int AppClients { get; set; }

    /// <summary>Off, the cloud lets heartbeats go unanswered, as an overloaded one would.</summary>
    public bool AnswerHeartbeats { get; set; } = true;

    public Relay(int appClients) => AppClients = appClients;

    public async Task Accept(HttpContext ctx, Func<string, string> customerOfToken)
    {
        using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
        var auth = await Receive(socket);
        if ((string)auth?["Classname"] != "TransferAuth")
        {
            await socket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "TransferAuth erwartet", default);
            return;
        }
        token = (string)auth["Data"]?["AuthToken"];
        customer = customerOfToken(token);
        statusInformations = auth["Data"]?["StatusInformations"]?.DeepClone();
        var old = server;
        server = socket;
        connections++;
        if (old != null && old.State == WebSocketState.Open)
        {
            await old.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Neue Verbindung", default);
        }
        await Send(socket, "TransferAuthResponse", new JsonObject
        {
            ["DoCommand"] = 0,
            ["ShowMessage"] = customer != null ? "Cloud-Stand-in: Kunde " + customer : "Cloud-Stand-in: Konto unbekannt"
        });

        JsonNode frame;
        while ((frame = await Receive(socket)) != null)
        {
            if ((string)frame["Classname"] == "TransferHeartbeat")
            {
                heartbeats++;
                lastHeartbeat = DateTime.UtcNow;
                if (AnswerHeartbeats) await Send(socket, "TransferHeartbeatResponse", new JsonObject { ["ConnectedClients"] = AppClients }, (string)frame["Token"]);
                continue;
            }
            lock (received) received.Add(frame);
            if (frame["Token"] is JsonValue t && waiting.TryRemove((string)t, out var answer))
            {
                answer.TrySetResult(frame);
            }
        }
        if (server == socket) server = null;
    }

    /// <summary>
    /// Sends a frame as the app would. Frames the server answers wait up to 10 s for the answer.
    /// </summary>
    public async Task<IResult> SendFromApp(string classname, JsonNode data)
    {
        var socket = server;
        if (socket == null || socket.State != WebSocketState.Open)
        {
            return Results.Text("Kein Heimserver verbunden.", statusCode: 409);
        }
        string id = Guid.NewGuid().ToString("N");
        var answer = new TaskCompletionSource<JsonNode>(TaskCreationOptions.RunContinuationsAsynchronously);
        bool answered = Answered.Contains(classname);
        if (answered) waiting[id] = answer;
        await Send(socket, classname, data, id);
        if (!answered)
        {
            return Results.Text("gesendet", statusCode: 202);
        }
        if (await Task.WhenAny(answer.Task, Task.Delay(10000)) != answer.Task)
        {
            waiting.TryRemove(id, out _);
            return Results.Text("Keine Antwort vom Heimserver.", statusCode: 504);
        }
        return Results.Text(answer.Task.Result.ToJsonString(Readable), "application/json");
    }

    public JsonArray Received(string classname)
    {
        lock (received)
        {
            return new JsonArray(received.Where(f => classname == null || (string)f["Classname"] == classname).Select(f => f.DeepClone()).ToArray());
        }
    }

    public object Status() => new
    {
        Connected = server?.State == WebSocketState.Open,
        Token = token,
        CustomerID = customer,
        StatusInformations = statusInformations,
        Connections = connections,
        Heartbeats = heartbeats,
        LastHeartbeat = lastHeartbeat,
        AnswerHeartbeats,
        AppClients
    };

    async Task Send(WebSocket socket, string classname, JsonNode data, string frameToken = null)
    {
        var frame = new JsonObject { ["Token"] = frameToken, ["Data"] = data, ["Classname"] = classname };
        await sendLock.WaitAsync();
        try
        {
            await socket.SendAsync(Encoding.UTF8.GetBytes(frame.ToJsonString()), WebSocketMessageType.Text, true, default);
        }
        finally
        {
            sendLock.Release();
        }
    }

    /// <summary>One text frame, or null when the link closes.</summary>
    static async Task<JsonNode> Receive(WebSocket socket)
    {
        var buffer = new byte[8192];
        using var ms = new MemoryStream();
        try
        {
            WebSocketReceiveResult r;
            do
            {
                r = await socket.ReceiveAsync(buffer, default);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    if (socket.State == WebSocketState.CloseReceived)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default);
                    }
                    return null;
                }
                ms.Write(buffer, 0, r.Count);
            }
            while (!r.EndOfMessage);
        }
        catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
        {
            return null;
        }
        return JsonNode.Parse(ms.ToArray());
    }
}
