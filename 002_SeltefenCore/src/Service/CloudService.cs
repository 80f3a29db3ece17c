/*
 * Keeps one WebSocket link to a cloud server, whose address and auth token come from the Core
 * configuration, and answers the requests the server sends over it. A timer started by ReInit
 * drives the link. Each tick sends a heartbeat, and if that send fails or no heartbeat response
 * arrives within a few seconds, it calls StartConn. StartConn connects, authenticates and runs the
 * receive loop, which dispatches each incoming message by its type and replies with the request's
 * token. Every JSON message, from the loop, the timer or the public push and widget methods, goes
 * through SendToCloud, which lets only one send run at a time. The timer callbacks and the receive
 * loop share the socket field, the heartbeat timestamps and the status texts.
 */
using Seltefen.Base.Helper;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.Logics;
using Seltefen.Base.Models.Transfer;
using Seltefen.Core.Helper;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net.WebSockets;
using System.Security.Claims;
using System.Text;

namespace Seltefen.Core.Service
{
    public class CloudService : ICloudService
    {
        /// <summary>
        /// Static, so one send at a time across every CloudService instance, not just this one; a
        /// WebSocket allows only one outstanding SendAsync.
        /// </summary>
        private static SemaphoreSlim lockSendAsync = new SemaphoreSlim(1, 1);
        private ISeltefenService _service;
        private ILogger<CloudService> _logger;
        private IAuthService _authService;

        public CloudService(ISeltefenService service, ILoggerFactory loggerFactory, IAuthService authService)
        {
            _service = service;
            _logger = loggerFactory.CreateLogger<CloudService>();
            _authService = authService;
        }

        public const string ConfigType = "Core";
        public const string ConfigKeyCloudEnabled = "CloudEnabled";
        public const string ConfigKeyCloudToken = "CloudToken";
        public const string ConfigKeyCloudServer = "CloudServer";
        public const string ConfigKeyUsageData = "SendDiagnoseAndUsageData";
        public const string ConfigKeyCloudCustomerID = "CloudCustomerID";
        public const string ConfigKeyLicCloud = "LicCloud";
        public const string ConfigKeyLicPremium = "LicPremium";
        public const string ConfigLicLastCheck = "LicLastCheck";

        /// <summary>
        /// Current link, or null when there is none. StartConn sets it, and both StartConn's
        /// cleanup and a failed heartbeat clear it. The public send methods check it before
        /// sending.
        /// </summary>
        private ClientWebSocket ws = null;
        private string AuthToken { get; set; }
        /// <summary>
        /// Replaced by the receive loop before each message, so ReInit's Cancel only interrupts the
        /// receive that is running at that moment.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        private System.Threading.Timer? heartbeatTimer;
        /// <summary>
        /// Client count from the last heartbeat response; widget updates are only pushed while it
        /// is at least 1.
        /// </summary>
        private int ClientsConnected2Cloud;

        CancellationToken token = default;

        /// <summary>
        /// Timer period; the first tick comes 10 seconds after ReInit creates the timer.
        /// </summary>
        private const int heartbeatEveryMS = 30000;
        /// <summary>
        /// How long a tick waits after sending a heartbeat before checking whether a response has
        /// arrived.
        /// </summary>
        private const int heartbeatWait4ResponseMS = 3000;

        /// <summary>
        /// Read from config in ReInit and set to false when the cloud sends the shutdown command;
        /// while false, ticks only update the status text.
        /// </summary>
        private bool cloudEnabled = true;
        private string LastStatusText = "";
        private string LastStatusTextFromCloud = "";
        /// <summary>
        /// Compared with heartBeatLastResponse after each tick's wait; both start at MinValue, so
        /// the first check only fails if a request was actually sent.
        /// </summary>
        private DateTime heartBeatLastRequest = DateTime.MinValue;
        private DateTime heartBeatLastResponse = DateTime.MinValue;

        /// <summary>
        /// async void, so callers cannot await it, and exceptions after the first await are not
        /// returned to them. It does not connect by itself; the next heartbeat tick finds the link
        /// missing or silent and calls StartConn.
        /// </summary>
        public async void ReInit()
        {
            heartBeatLastRequest = DateTime.MinValue;
            heartBeatLastResponse = DateTime.MinValue;
            LastStatusText = "Initialisierung gestarted";
            LastStatusTextFromCloud = "";

            // Only the exact value "1" enables the cloud; a missing entry falls back to "0", which
            // disables it.
            cloudEnabled = _service.Config.GetConfig(ConfigType, ConfigKeyCloudEnabled, "0").Value == "1";
            // Note that this token comes from the current source, which the receive loop may have
            // replaced.
            token = tokenSource.Token;

            // An existing socket is closed gracefully first, and then the running receive is
            // cancelled so that StartConn leaves its loop through OperationCanceledException.
            if (ws != null)
            {
                try
                {
                    if (ws.State == WebSocketState.Open)
                    {
                        await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "ReInit", CancellationToken.None);
                    }
                }
                catch (Exception wsex)
                {
                }
                // Cancels whichever source the receive loop created last, which is the one its
                // pending ReceiveAsync is using.
                tokenSource.Cancel();
                // Holds ReInit for 10 seconds before the timer check, giving the old loop time to
                // run its cleanup.
                await Task.Delay(10000);
            }

            // The timer is created only once; later ReInit calls leave the running timer and its
            // 30-second schedule in place.
            if (heartbeatTimer == null)
            {
                heartbeatTimer = new System.Threading.Timer(new TimerCallback(OnHeartbeatTimer), null, 10000, heartbeatEveryMS);
            }
        }

        /// <summary>
        /// Runs one whole session and returns only when it ends, so the heartbeat callback that
        /// awaits it stays suspended for the life of the link. It returns at once if the cloud is
        /// disabled.
        /// </summary>
        private async Task StartConn()
        {
            if (cloudEnabled)
            {
                // Read on every connect, so changed token or server settings take effect on the
                // next reconnect.
                AuthToken = _service.Config.GetConfig(ConfigType, ConfigKeyCloudToken, "0").Value;
                string wsUrl = _service.Config.GetConfig(ConfigType, ConfigKeyCloudServer, "0").Value;
                // This link's own socket. A later StartConn (after a failed heartbeat) replaces the
                // field while this loop may still be running; the loop keeps to its own socket.
                ClientWebSocket ws = null;

                try
                {
                    // Publishing the new socket in the field lets heartbeat ticks and the public
                    // send methods use it.
                    ws = this.ws = new ClientWebSocket();
                    Uri serverUri = new Uri(wsUrl);
                    LastStatusText = "Verbindung wird hergestellt";
                    _logger.LogInformation("Verbindung wird hergestellt");

                    await ws.ConnectAsync(serverUri, CancellationToken.None);

                    LastStatusText = "Sende Authentifizierung und warte auf Heartbeat";
                    LastStatusTextFromCloud = "";
                    // The first message on a new link is the auth token together with the
                    // service's status information; the status text stays on this until a
                    // heartbeat response arrives.
                    await SendToCloud(ws, new Transfer<TransferAuth>
                    {
                        Classname = "TransferAuth",
                        Data = new TransferAuth { AuthToken = AuthToken, StatusInformations = _service.StatusInformations }
                    });

                    // One parser for the whole session; after AnalyseString it exposes the decoded
                    // payload through GetLastDataObject, which the type checks below rely on.
                    TransferUtils tu = new TransferUtils();
                    while (ws.State == WebSocketState.Open)
                    {
                        // A fresh source per message, so a cancel from ReInit affects only the
                        // receive in progress.
                        tokenSource = new CancellationTokenSource();
                        token = tokenSource.Token;

                        // Messages larger than 4096 bytes arrive in several frames; they are
                        // gathered in the stream until EndOfMessage and then decoded as UTF-8 all
                        // at once.
                        var buffer = new ArraySegment<byte>(new byte[4096]);
                        string data = string.Empty;
                        WebSocketReceiveResult received;
                        using (var ms = new MemoryStream())
                        {
                            do
                            {
                                token.ThrowIfCancellationRequested();

                                // Binary messages are read the same way but are not handled below,
                                // so they are skipped.
                                received = await ws.ReceiveAsync(buffer, token);
                                ms.Write(buffer.Array, buffer.Offset, received.Count);
                            }
                            while (!received.EndOfMessage);

                            ms.Seek(0, SeekOrigin.Begin);
                            using (var reader = new StreamReader(ms, Encoding.UTF8))
                            {
                                data = await reader.ReadToEndAsync();
                            }
                        }

                        // A Close frame ends the link. One from the server is answered with a normal
                        // closure; one that answers ReInit's close needs no reply. The next failed
                        // heartbeat reconnects.
                        if (received.MessageType == WebSocketMessageType.Close)
                        {
                            LastStatusText = $"Verbindung getrennt.";
                            if (ws.State == WebSocketState.CloseReceived)
                            {
                                await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, received.CloseStatusDescription, CancellationToken.None);
                            }
                            break;
                        }

                        if (received.MessageType == WebSocketMessageType.Text)
                        {
                            // A null result means the text could not be turned into a transfer
                            // object, and the message is dropped. Otherwise its Token is echoed in
                            // each reply so the cloud can match reply to request.
                            var send = tu.AnalyseString(data, _logger);

                            if (send == null)
                            {
                                continue;
                            }

                            // Auth responses are checked first and are never answered.
                            if (tu.GetLastDataObject().GetType() == typeof(TransferAuthResponse))
                            {
                                TransferAuthResponse tObj = (TransferAuthResponse)tu.GetLastDataObject();

                                if (!string.IsNullOrWhiteSpace(tObj.ShowMessage))
                                {
                                    LastStatusTextFromCloud = tObj.ShowMessage;
                                }

                                // The shutdown command disables the cloud both in memory and in
                                // the saved config, so it stays off after a restart and ReInit
                                // will not turn it back on until the setting changes.
                                if (tObj.DoCommand == (int)TransferAuthResponse.CommandsFromCloud.ShutdownConnection)
                                {
                                    cloudEnabled = false;
                                    _service.Config.SaveConfig(ConfigType, ConfigKeyCloudEnabled, "0", "0");
                                    break;
                                }
                                continue;
                            }

                            if (tu.GetLastDataObject().GetType() == typeof(TransferGetPage))
                            {
                                TransferGetPage tObj = (TransferGetPage)tu.GetLastDataObject();
                                // The page is built for the role the cloud names in the request,
                                // and the reply carries the request's token.
                                var Page =_service.FeGenerator.GetPage(tObj.PageId, tObj.RoleID, true);

                                await SendToCloud(ws, new Transfer<TransferCompletePage>
                                {
                                    Token = send.Token,
                                    Classname = "TransferCompletePage",
                                    Data = Page
                                });
                            }
                            else if (tu.GetLastDataObject().GetType() == typeof(TransferGetWidget))
                            {
                                TransferGetWidget tObj = (TransferGetWidget)tu.GetLastDataObject();

                                // WidgetId is nullable and is read with Value, so the request has
                                // to carry a widget id.
                                var resultwidget = _service.FeGenerator.GetWidget(tObj.WidgetId.Value, tObj.RoleID, true, tObj.args);

                                await SendToCloud(ws, new Transfer<TransferCompleteWidget>
                                {
                                    Token = send.Token,
                                    Classname = "TransferCompleteWidget",
                                    Data = resultwidget
                                });
                            }
                            else if (tu.GetLastDataObject().GetType() == typeof(TransferAlexaCommand))
                            {
                                TransferAlexaCommand tObj = (TransferAlexaCommand)tu.GetLastDataObject();
                                _service.LogicsService.OnAlexaCommand(tObj);
                            }
                            else if (tu.GetLastDataObject().GetType() == typeof(TransferAlexaDiscoverGet))
                            {                            
                                // Builds one discovery entry per appliance from the logic service,
                                // using the operator's active links as its capabilities.
                                var alexaAppliances = _service.LogicsService.GetAlexaAppliances();
                                List<object> appliances = new List<object>();
                                foreach (var alexaAppliance in alexaAppliances)
                                {
                                    var links = _service.LogicsService.GetAllActiveLinksOfOp(alexaAppliance);
                                    for (var i = 0; i < links.Count; i++)
                                    {
                                        // Renames output keys in place, e.g. a link "output_2"
                                        // becomes "turnOff", and one containing "output_3" gets
                                        // "setPercentage" in its place. Any other text in the link
                                        // is kept.
                                        links[i] = links[i]
                                                        .Replace("output_1", "turnOn")
                                                        .Replace("output_2", "turnOff")
                                                        .Replace("output_3", "setPercentage");
                                    }

                                    // Anonymous object, so the JSON property names come straight
                                    // from these member names.
                                    appliances.Add(new
                                    {
                                        applianceId = alexaAppliance.applianceId,
                                        manufacturerName = "Seltefen",
                                        modelName = "Logicmod",
                                        version = "VER01",
                                        friendlyName = alexaAppliance.customAlexaFriendlyName,
                                        friendlyDescription = alexaAppliance.customAlexaFriendlyDescription,
                                        isReachable = true,
                                        capabilities = links,
                                        additionalApplianceDetails = new { }
                                    });
                                }

                                await SendToCloud(ws, new Transfer<TransferAlexaDiscoverComplete>
                                {
                                    Token = send.Token,
                                    Classname = "TransferAlexaDiscoverComplete",
                                    Data = new TransferAlexaDiscoverComplete
                                    {
                                        Appliances = appliances
                                    }
                                });
                            }
                            else if (tu.GetLastDataObject().GetType() == typeof(TransferCommandItem))
                            {
                                TransferCommandItem tObj = (TransferCommandItem)tu.GetLastDataObject();

                                _service.BroadcastToPlugins(tObj.cmd);
                            }
                            else if (tu.GetLastDataObject().GetType() == typeof(TransferHeartbeatResponse))
                            {
                                var tObj = (TransferHeartbeatResponse)tu.GetLastDataObject();
                                // The time recorded here is what the heartbeat tick compares with
                                // its own request time to decide whether the link is alive.
                                ClientsConnected2Cloud = tObj.ConnectedClients;
                                heartBeatLastResponse = DateTime.UtcNow;
                                _logger.LogInformation("TransferHeartbeatRESPONSE " + heartBeatLastResponse.ToString());
                            }
                            else if (tu.GetLastDataObject().GetType() == typeof(TransferAlexaInfoRequest))
                            {
                                var tObj = (TransferAlexaInfoRequest)tu.GetLastDataObject();
                                var sayText = await _service.LogicsService.GetAlexaInfoResult(tObj);


                                await SendToCloud(ws, new Transfer<TransferAlexaInfoResult>
                                {
                                    Token = send.Token,
                                    Classname = "TransferAlexaInfoResult",
                                    Data = new TransferAlexaInfoResult
                                    {
                                        SayText = sayText
                                    }
                                });
                            }
                            else if (tu.GetLastDataObject().GetType() == typeof(TransferAuthLocalUserRequest))
                            {
                                var tObj = (TransferAuthLocalUserRequest)tu.GetLastDataObject();
                                // A null principal means the login failed; the response is then
                                // sent with AuthOK left at its default and no claims.
                                var claimsp = _authService.Login(tObj.Username, tObj.Password, true, tObj.PushTokenEncrypted, tObj.PushTokenDevice);
                                var response = new TransferAuthLocalUserResponse();
                                if (claimsp != null)
                                {
                                    response.AuthOK = true;
                                    foreach (Claim claim in claimsp.Claims)
                                    {
                                        response.Claims.Add(claim.Type, claim.Value);
                                    }

                                    // A geofence state only takes effect for a user who logged in
                                    // and whose AuthUserID claim parses as an integer; otherwise
                                    // it is ignored.
                                    if (tObj.GeofenceState > 0)
                                    {
                                        int AuthUserID;
                                        // If no AuthUserID claim exists, FirstOrDefault yields a
                                        // default pair whose Value is null, TryParse fails, and
                                        // nothing happens.
                                        if (int.TryParse(response.Claims.FirstOrDefault(x => x.Key == "AuthUserID").Value, out AuthUserID))
                                        {
                                            _service.LogicsService.OnGeoFenceChanged(AuthUserID, tObj.GeofenceState);
                                        }
                                    }
                                }

                                await SendToCloud(ws, new Transfer<TransferAuthLocalUserResponse>
                                {
                                    Token = send.Token,
                                    Classname = "TransferAuthLocalUserResponse",
                                    Data = response
                                });

                            }
                            else if (tu.GetLastDataObject().GetType() == typeof(TransferPushNotificationResponse))
                            {
                                var tObj = (TransferPushNotificationResponse)tu.GetLastDataObject();
                                
                                // PCommand is the callback string built in
                                // SendPushNotificationToCloud, "logicId|operatorKey|selection";
                                // e.g. "7|abc|2" calls OnLogicAndOperatorEvent(7, "abc", 2).
                                string[] cmdx = (tObj.PCommand ?? string.Empty).Split('|');

                                // A missing PCommand becomes an empty string and gives one part,
                                // so it is logged and ignored like any other malformed value.
                                if (cmdx.Length >= 3 && int.TryParse(cmdx[0], out int logicId) && int.TryParse(cmdx[2], out int selection))
                                {
                                    _service.LogicsService.OnLogicAndOperatorEvent(logicId, cmdx[1], selection);
                                }
                                else
                                {
                                    _logger.LogWarning("TransferPushNotificationResponse with invalid PCommand ignored");
                                }
                            }
                        }
                    }

                    // we get here, if connection lost
                    if (ws.State == WebSocketState.Aborted)
                    {
                        LastStatusText = $"Verbindung getrennt. (Aborted)";
                        _logger.LogError($"Verbindung getrennt. (Aborted)");
                    }
                    else
                    {
                        // A socket that is still open here was left through a break, for example
                        // after the shutdown command, and is closed from this side.
                        if (ws != null && (ws.State == WebSocketState.Open))
                        {
                            await ws.CloseAsync(WebSocketCloseStatus.InvalidMessageType, "Something wrong: " + ws.State.ToString(), CancellationToken.None);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Reached when ReInit cancels the pending receive; status is set and the
                    // socket is cleaned up below.
                    _logger.LogError($"OperationCanceledException");
                    LastStatusText = $"Verbindung getrennt.";
                }
                catch (Exception ex)
                {
                    _logger.LogError("error cloud: " + wsUrl + " " + ex.Message + " " + ex.StackTrace + " " + ex.InnerException?.Message + " " + ex.InnerException?.InnerException?.Message);
                    LastStatusText = "Fehler: " + ex.Message + " " + ex.InnerException?.Message + " " + ex.InnerException?.InnerException?.Message;
                }

                // The retry note is added only while the cloud is enabled; after a shutdown
                // command no reconnect follows.
                if (cloudEnabled)
                {
                    LastStatusText += " (Wiederholdung in ein paar Sekunden)";
                }
                // Clearing ws makes later sends and status checks treat the link as gone until the
                // next StartConn, unless a newer link has taken its place. This link's socket is
                // done with and is released.
                if (ws != null && this.ws == ws)
                {
                    this.ws = null;
                }
                ws?.Dispose();
            }
        }


        /// <summary>
        /// Sends only when there is an open link and the last heartbeat reported at least one
        /// connected client; otherwise the update is dropped without logging.
        /// </summary>
        public void UpdateWidgetToCloudClients(List<string> updateWidgetIds)
        {
            if (cloudEnabled && ws != null && ws.State == WebSocketState.Open && ClientsConnected2Cloud >= 1)
            {
                // The send is not awaited, so this method returns before it completes, and a
                // failure shows up only in the log and status text.
                SendToCloud(ws, new Transfer<TransferUpdateWidgetIDs>
                {
                    Data = new TransferUpdateWidgetIDs()
                    {
                        IDs = updateWidgetIds
                    },
                    Classname = "TransferUpdateWidgetIDs",
                    Token = AuthToken
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns true only if the message went out over an open socket; a null or closed socket
        /// gives false without an exception. The heartbeat uses this result to decide whether to
        /// reconnect.
        /// </summary>
        public async Task<bool> SendToCloud<T>(ClientWebSocket ws, Transfer<T> dataobj)
        {
            bool sentWasSuccessful = false;

            // Serialized before taking the lock, so the lock is held only for the send itself.
            var BArr = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dataobj));
            var buffer = new ArraySegment<byte>(BArr);



            // Waiting has no timeout, so a send blocked in SendAsync holds up every other send
            // until it completes.
            await lockSendAsync.WaitAsync();
            try
            {
                // The state is checked inside the lock, so the socket cannot be seen as open by
                // one send while another send on it is still running.
                if (ws != null && ws.State == WebSocketState.Open)
                {
                    await ws.SendAsync(buffer, WebSocketMessageType.Text, true, CancellationToken.None);
                    sentWasSuccessful = true;
                }
            }
            catch (ObjectDisposedException)
            {
                _logger.LogError("error SendToCloud: ObjectDisposedException");
                LastStatusText = "Fehler (SendToCloud: ObjectDisposedException)";
            }
            catch (Exception ex)
            {
                _logger.LogError("error SendToCloud: Exception" + ex.Message + " " + ex.InnerException?.Message + " " + ex.InnerException?.InnerException?.Message);
                LastStatusText = "Fehler (SendToCloud: ObjectDisposedException): " + ex.Message + " " + ex.InnerException?.Message + " " + ex.InnerException?.InnerException?.Message;
            }
            finally
            {
                lockSendAsync.Release();
            }
            // Exceptions are logged and turned into false; none reach the caller.
            return sentWasSuccessful;
        }

        public string GetStatus()
        {
            return LastStatusText;
        }

        public string GetStatusFromCloud()
        {
            return LastStatusTextFromCloud;
        }

        /// <summary>
        /// Timer callback, async void. Timer ticks do not wait for each other, so a tick can run
        /// while an earlier one is still suspended in StartConn. A tick that finds the link alive
        /// updates the status; one that finds it dead or missing reconnects.
        /// </summary>
        public async void OnHeartbeatTimer(object state)
        {
            if (cloudEnabled)
            {
                heartBeatLastRequest = DateTime.UtcNow;
                // With no link the field is null and SendToCloud returns false; this is how the
                // first tick after ReInit leads to StartConn.
                var success = await SendToCloud(ws, new Transfer<TransferHeartbeat>
                {
                    Classname = "TransferHeartbeat",
                    Token = AuthToken,
                    Data = new TransferHeartbeat { Data = "" }
                });

                // Clears the shared field so the push and widget methods stop using a socket that
                // could not send.
                if (!success && ws != null)
                {
                    ws = null;
                }
                // Gives the cloud 3 seconds to answer; the receive loop sets heartBeatLastResponse
                // when the answer arrives.
                await Task.Delay(heartbeatWait4ResponseMS);

                _logger.LogInformation("OnHeartbeatTimer REQ-Success=" + success.ToString() + " (" + heartBeatLastRequest.ToString() + " > " + heartBeatLastResponse.ToString() + " = err)");
                // Example: request at 10:00:30 and the last response still from 10:00:01 means no
                // answer to this heartbeat, so the tick reconnects; a response at 10:00:31 keeps
                // success true.
                if (heartBeatLastRequest > heartBeatLastResponse)
                {
                    success = false;
                }

                if (!success)
                {
                    _logger.LogWarning("StartConn() START");
                    LastStatusTextFromCloud = "";
                    // Awaited for the whole session; later ticks keep running meanwhile and
                    // heartbeat over the new socket.
                    await StartConn().ConfigureAwait(false);
                    _logger.LogWarning("StartConn() END");
                }
                else
                {
                    // Shows the time of the last response in local time together with the client
                    // count from that response.
                    LastStatusText = $"Verbunden (Heartbeat " + heartBeatLastResponse.ToLocalDT().ToString("dd.MM. HH:mm:ss") + " mit " + ClientsConnected2Cloud.ToString() + " Clients)";
                }
            }
            else if (!cloudEnabled)
            {
                LastStatusText = "Cloudanbindung deaktiviert";

            }
        }

        /// <summary>
        /// Sends a push for the user whose id is in customPushRecipient, with up to three reply
        /// options. A reply comes back from the cloud as a TransferPushNotificationResponse and is
        /// handled in the receive loop.
        /// </summary>
        public void SendPushNotificationToCloud(LogicOpCommandPush cmdp)
        {
            // Without an open link nothing is sent, and only a log entry is written.
            if (cloudEnabled && ws != null && ws.State == WebSocketState.Open)
            {
                Seltefen.Base.Models.DB.AuthUser user = null;
                using (var db = _service.GetCoreDatabase())
                {
                    // customPushRecipient must hold a user id as a number; a user that is not
                    // found ends the method with a log entry.
                    user = db.AuthUsers.FirstOrDefault(x => x.AuthUserID == int.Parse(cmdp.customPushRecipient));
                }
                if (user == null)
                {
                    _service.AddLog("Push not possible, user unkown!");
                    return;
                }

                string imageBase64 = null;
                // Only values starting with "http" are treated as image URLs. The image is fetched
                // and resized synchronously, so this call blocks until it finishes.
                if (!string.IsNullOrWhiteSpace(cmdp.customPushImageUrl) && cmdp.customPushImageUrl.StartsWith("http", StringComparison.InvariantCulture))
                {
                    imageBase64 = AsyncHelpers.RunSync<string>(async () => await ImageHelper.ResizeImageFromUrlAsync(cmdp.customPushImageUrl, 640, 75));
                }
                    
                // Each non-empty option becomes a pair of label and callback string
                // "LogicID|OperatorKey|n". For example, LogicID 7, key "abc" and the second option
                // give "7|abc|2", which the receive loop splits again.
                List<Tuple<string, string>> callbackSelection = new List<Tuple<string, string>>();
                if (!string.IsNullOrWhiteSpace(cmdp.customPushSelection1))
                {
                    // The number is the option's slot, 1 to 3, not its position in the list, so an
                    // empty first option does not shift the later ones.
                    callbackSelection.Add(new Tuple<string, string>(cmdp.customPushSelection1, cmdp.LogicID.ToString() + "|" + cmdp.OperatorKey + "|1"));
                }
                if (!string.IsNullOrWhiteSpace(cmdp.customPushSelection2))
                {
                    callbackSelection.Add(new Tuple<string, string>(cmdp.customPushSelection2, cmdp.LogicID.ToString() + "|" + cmdp.OperatorKey + "|2"));
                }
                if (!string.IsNullOrWhiteSpace(cmdp.customPushSelection3))
                {
                    callbackSelection.Add(new Tuple<string, string>(cmdp.customPushSelection3, cmdp.LogicID.ToString() + "|" + cmdp.OperatorKey + "|3"));
                }


                // Not awaited; the method returns before the send completes, and failures only
                // show in the log and status text.
                SendToCloud(ws, new Transfer<TransferPushNotification>
                {
                    Data = new TransferPushNotification()
                    {
                        Title = cmdp.customPushTitel,
                        Content = cmdp.customPushContent,
                        PushTokenDevice = user.PushTokenDevice,
                        PushTokenEncrypted = user.PushTokenEncrypted,
                        ImageBase64 = imageBase64,
                        CallbackSelection = callbackSelection
                    },
                    Classname = "TransferPushNotification",
                    Token = AuthToken
                }).ConfigureAwait(false);
            }
            else
            {
                _service.AddLog("Push not possible, no connection to cloud!");
            }
        }
    }
}
