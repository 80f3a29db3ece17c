using System.Net.Sockets;
using System.Net;
using Seltefen.Base.Interfaces;
using Seltefen.Base.Models.DB;
using Microsoft.Extensions.DependencyInjection;

namespace Seltefen.Core.Service
{
    /// <summary>
    /// Answers "whereareyou" discovery datagrams on listenPort with "hostname:port".
    /// </summary>
    public class UDPService : IUDPService
    {
        private const int listenPort = 6111;
        /// <summary>
        /// This is the port that goes into each reply. The listener itself receives on listenPort.
        /// </summary>
        public static int Port4Broadcast = 5111;
        private readonly IServiceProvider _serviceProvider;

        public UDPService (IServiceProvider serviceProvider)
        {
            this._serviceProvider = serviceProvider;
        }

        public void StartListener()
        {
            // The loop runs in the background and never ends. StartListener returns at once.
            Task.Run(async () =>
            {
                while (true)
                {
                    // A port still held by another socket or an unreachable database ends only
                    // this pass: the error is written out and the loop tries again after the pause.
                    try
                    {
                        // The hostname is read again each time the socket is reopened, so a changed
                        // configuration value takes effect after a restart of the listener.
                        string Hostname = "0";
                        //Hostname ist der Rückgabewert, wenn kein spezieller Hostname gesetzt wird, wird "0" verwendet
                        using (var scope = _serviceProvider.CreateScope())
                        {
                            DBCoreContext _db = scope.ServiceProvider.GetRequiredService<DBCoreContext>();
                            var vall = _db.Configurations.FirstOrDefault(x => x.ConfigID == 29);
                            if (vall != null && !string.IsNullOrWhiteSpace(vall.Value))
                                Hostname = vall.Value;
                        }
                        bool done = false;
                        // Disposing the client at the end of this block frees the port before the loop
                        // binds it again.
                        using (UdpClient listener = new UdpClient(listenPort))
                        {
                            IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, listenPort);

                            while (!done)
                            {
                                // The call blocks until a datagram arrives. groupEP is overwritten
                                // with the sender, so the reply goes back to it.
                                byte[] bytes = listener.Receive(ref groupEP); // #3 warten auf Bytes
                                var Frage = System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length); // bytes to string
                                // Only the exact ASCII text is answered. Anything else is ignored
                                // and the loop keeps listening.
                                if (!String.IsNullOrWhiteSpace(Frage) && Frage == "whereareyou") // wenn es die richtige Botschaft ist
                                {
                                    Random RandomObject = new Random(); // beim empfangenden Host zuerst Zufallsverzögerung, weil sonst wahrscheinlich Kollisionen entstehen, wenn gleichzeitig geantwortet wird
                                    await Task.Delay(RandomObject.Next(25, 999)); // kurz warten bis zu einer Sekunde

                                    var myBytestoSend = System.Text.Encoding.ASCII.GetBytes(Hostname + ":" + Port4Broadcast.ToString());
                                    listener.Send(myBytestoSend, myBytestoSend.Length, groupEP); // #4, einfach antworten
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine(exception.ToString());
                    }
                    await Task.Delay(5000); // passiert nur im Notfall, wenn listening Abbruch, und grade keine Listener wird er nochmal aufgestartet
                }
            });
        }
    }
}
