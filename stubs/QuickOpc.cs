// Stand-in for the QuickOPC client library, which no registry here serves, with only the members
// Program.cs calls. Read talks plain TCP to stubs/OpcServer.cs; there is no secure channel, so the
// certificate flags, store path and selection policy are values that nothing reads.
using System.Net;
using System.Net.Sockets;
using OpcLabs.BaseLib.Instrumentation;
using OpcLabs.EasyOpc.UA.Engine;
using OpcLabs.EasyOpc.UA.OperationModel;

namespace OpcLabs.BaseLib.Instrumentation
{
    /// <summary>
    /// Read sends the user name, password and node id as one tab-separated line and turns the reply
    /// line into a result, where the real library speaks the binary OPC UA protocol; a socket or IO
    /// failure, or any status other than Good (an empty reply included), becomes UAException, and
    /// the static LogEntry event reports events 160 and 161.
    /// </summary>
    public class LogEntryEventArgs(int eventId, string message) : EventArgs
    {
        public int EventId { get; } = eventId;
        public override string ToString() => $"{EventId}: {message}";
    }
}

namespace OpcLabs.EasyOpc.UA.Application
{
    public class EasyUAApplication
    {
        public static EasyUAApplication Instance { get; } = new();
        public ApplicationParameters ApplicationParameters { get; } = new();
    }

    public class ApplicationParameters { public ApplicationManifest ApplicationManifest { get; } = new(); }

    public class ApplicationManifest { public string InstanceOwnStorePath { get; set; } }
}

namespace OpcLabs.EasyOpc.UA.Engine
{
    public class SharedParameters { public EngineParameters EngineParameters { get; } = new(); }

    public class EngineParameters { public CertificateAcceptancePolicy CertificateAcceptancePolicy { get; } = new(); }

    public class CertificateAcceptancePolicy
    {
        public bool AllowUserAcceptCertificate { get; set; }
        public bool AcceptAnyCertificate { get; set; }
    }
}

namespace OpcLabs.EasyOpc.UA.OperationModel
{
    public class UAException(string message, Exception inner = null) : Exception(message, inner);
}

namespace OpcLabs.EasyOpc.UA
{
    public enum UAMessageSecurityModes { SecuritySignAndEncrypt }

    public class UAEndpointSelectionPolicy
    {
        public static implicit operator UAEndpointSelectionPolicy(UAMessageSecurityModes modes) => new();
    }

    public class UAUserIdentity { public NetworkCredential UserNameTokenInfo { get; } = new(); }

    public class UAEndpointDescriptor(string url)
    {
        public Uri Url { get; } = new(url);
        public UAEndpointSelectionPolicy EndpointSelectionPolicy { get; set; }
        public UAUserIdentity UserIdentity { get; } = new();
    }

    public record UAReadResult(string Value);

    public class EasyUAClient
    {
        public static event EventHandler<LogEntryEventArgs> LogEntry;
        public static SharedParameters SharedParameters { get; } = new();

        public UAReadResult Read(UAEndpointDescriptor endpointDescriptor, string nodeId)
        {
            var url = endpointDescriptor.Url;
            Log(160, $"Connecting to {url}");
            string answer;
            try
            {
                using var tcpClient = new TcpClient(url.Host, url.Port);
                var stream = tcpClient.GetStream();
                var token = endpointDescriptor.UserIdentity.UserNameTokenInfo;
                stream.Write(System.Text.Encoding.UTF8.GetBytes($"{token.UserName}\t{token.Password}\t{nodeId}\n"));
                answer = new StreamReader(stream).ReadLine() ?? "";
            }
            catch (Exception exception) when (exception is SocketException or IOException)
            {
                throw new UAException($"Cannot connect to {url}", exception);
            }
            var fields = answer.Split('\t');
            Log(161, $"{fields[0]} reading {nodeId}");
            if (fields[0] != "Good")
                throw new UAException($"{fields[0]} reading {nodeId}");
            return new UAReadResult(fields[1]);
        }

        private static void Log(int eventId, string message) => LogEntry?.Invoke(null, new(eventId, message));
    }
}
