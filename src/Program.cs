/*
 * Reads one OPC UA node value from a single endpoint over signed-and-encrypted messaging with a
 * user-name identity, then prints the value or the innermost error message. A static log handler
 * is attached before the read and detached in the finally block, so log entries raised during the
 * read and the following ten-second wait reach the console.
 */
using OpcLabs.EasyOpc.UA;
using OpcLabs.EasyOpc.UA.Application;
using OpcLabs.EasyOpc.UA.Engine;
using OpcLabs.EasyOpc.UA.OperationModel;

internal class Program
{
    private static void Main()
    {
        var endpointDescriptor = new UAEndpointDescriptor(
            @"opc.tcp://opcserver.example:49321");
        endpointDescriptor.EndpointSelectionPolicy = new UAEndpointSelectionPolicy();

        var client = new EasyUAClient();

        var application = new EasyUAApplication();

        EasyUAClient.LogEntry +=
             EasyUAClientOnLogEntry;
        try
        {
            try
            {
                // Both flags false means server certificates are neither accepted automatically
                // nor offered for interactive acceptance.
                EasyUAClient.SharedParameters.EngineParameters.CertificateAcceptancePolicy.AllowUserAcceptCertificate = false;
                EasyUAClient.SharedParameters.EngineParameters.CertificateAcceptancePolicy.AcceptAnyCertificate = false;

                EasyUAApplication.Instance.ApplicationParameters.ApplicationManifest.InstanceOwnStorePath = @"C:/TestingMyOwnCertStore";

                // Replaces the default selection policy assigned earlier, limiting endpoint choice
                // to sign-and-encrypt.
                endpointDescriptor.EndpointSelectionPolicy = UAMessageSecurityModes.SecuritySignAndEncrypt;

                endpointDescriptor.UserIdentity.UserNameTokenInfo.UserName = "DemoClient";
                endpointDescriptor.UserIdentity.UserNameTokenInfo.Password = "<password>";

                var performanceData = client.Read(endpointDescriptor, "nsu=KEPServerEX ;ns=2;s=Channel1.Device1.Tag1");
                Console.WriteLine($"Tag Value :{performanceData.Value}");
            }
            catch (UAException exception)
            {
                // GetBaseException reports the innermost cause rather than the wrapping exception.
                Console.WriteLine("*** Failure: {0}", exception.GetBaseException().Message);
            }

            Console.WriteLine("Processing log entry events for 10 seconds...");
            // Keeps the process alive so asynchronously raised log entries still get printed.
            Thread.Sleep(10000);
            Console.WriteLine("Finished.");
        }
        finally
        {
            // Runs even if a non-UA exception escapes, so the static event never keeps this
            // handler.
            EasyUAClient.LogEntry -= EasyUAClientOnLogEntry;
        }
    }

    private static void EasyUAClientOnLogEntry(object sender,
        OpcLabs.BaseLib.Instrumentation.LogEntryEventArgs logEntryEventArgs)
    {
        // Filters to one event ID; all other entries are dropped.
        if (logEntryEventArgs.EventId == 161)
            Console.WriteLine(logEntryEventArgs);
    }
}
