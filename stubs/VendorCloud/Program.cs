// Stand-in for the vendor's cloud (its REST api under /api and its update file host), started as
// a program: dotnet run --project stubs/VendorCloud -- --data <folder> [--port <port>]
// Without --port it takes a free port; it prints its address and the certificate to trust.
namespace VendorCloud;

public static class Program
{
    public static async Task Main(string[] args)
    {
        string data = ArgValue(args, "--data") ?? "data";
        int port = int.Parse(ArgValue(args, "--port") ?? "0");

        await using var server = await VendorCloudServer.StartAsync(data, port);
        Console.WriteLine($"VendorCloud listening on {server.BaseUrl}");
        Console.WriteLine($"Data folder: {server.DataFolder}");
        Console.WriteLine($"Certificate for clients to trust (SSL_CERT_FILE): {server.CertificatePath}");
        await server.WaitForShutdownAsync();
    }

    private static string ArgValue(string[] args, string name)
    {
        int at = Array.IndexOf(args, name);
        return at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
    }
}
