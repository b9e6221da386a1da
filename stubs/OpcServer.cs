// Stand-in for the OPC UA server at opcserver.example:49321, a machine that drives devices: it
// answers EasyUAClient.Read of stubs/QuickOpc.cs on 127.0.0.1:49321. Start it with
//   dotnet run stubs/OpcServer.cs USER PASSWORD NODEID=VALUE...
using System.Net;
using System.Net.Sockets;

var listener = new TcpListener(IPAddress.Loopback, 49321);
listener.Start();
while (true)
{
    using var client = listener.AcceptTcpClient();
    var stream = client.GetStream();
    var fields = new StreamReader(stream).ReadLine()?.Split('\t');
    if (fields is not { Length: 3 })
        continue;
    var node = args.Skip(2).LastOrDefault(arg => arg[..arg.LastIndexOf('=')] == fields[2]);
    var answer = fields[0] != args[0] || fields[1] != args[1] ? "BadUserAccessDenied"
        : node == null ? "BadNodeIdUnknown"
        : "Good\t" + node[(node.LastIndexOf('=') + 1)..];
    stream.Write(System.Text.Encoding.UTF8.GetBytes(answer + "\n"));
}
