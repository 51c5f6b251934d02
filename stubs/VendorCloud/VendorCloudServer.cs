// Stand-in for the vendor's cloud: one HTTPS server on 127.0.0.1 serving what its data folder
// holds. Each area's endpoints are in Endpoints/ (one file per area). Startable in-process
// (StartAsync) or as a program (Program.cs).
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using VendorCloud.Endpoints;

namespace VendorCloud;

public sealed class VendorCloudServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    private VendorCloudServer(WebApplication app, string dataFolder, string baseUrl, string certificatePath)
    {
        _app = app;
        DataFolder = dataFolder;
        BaseUrl = baseUrl;
        CertificatePath = certificatePath;
    }

    public string DataFolder { get; }

    /// <summary>https://127.0.0.1:{port}/</summary>
    public string BaseUrl { get; }

    /// <summary>The server's self-signed certificate (PEM), for clients to trust.</summary>
    public string CertificatePath { get; }

    /// <summary>Starts serving dataFolder on 127.0.0.1; port 0 takes a free port.</summary>
    public static async Task<VendorCloudServer> StartAsync(string dataFolder, int port = 0)
    {
        dataFolder = Path.GetFullPath(dataFolder);
        Directory.CreateDirectory(dataFolder);
        var certificate = LoadOrCreateCertificate(dataFolder, out string certificatePath);

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = dataFolder });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate)));

        var app = builder.Build();
        app.MapUpdateFiles(dataFolder);
        app.MapConfigs(dataFolder);
        app.MapPlayerApi(dataFolder);
        app.MapSoap(dataFolder);
        await app.StartAsync();

        string address = app.Services.GetRequiredService<IServer>().Features
            .Get<IServerAddressesFeature>().Addresses.First();
        return new VendorCloudServer(app, dataFolder, address.TrimEnd('/') + "/", certificatePath);
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    /// <summary>
    /// A self-signed certificate for localhost and 127.0.0.1, made once and kept in the data
    /// folder as .vendorcloud.pfx and .vendorcloud.crt (dot files, so never served).
    /// </summary>
    private static X509Certificate2 LoadOrCreateCertificate(string dataFolder, out string certificatePath)
    {
        string pfxPath = Path.Combine(dataFolder, ".vendorcloud.pfx");
        certificatePath = Path.Combine(dataFolder, ".vendorcloud.crt");

        if (!File.Exists(pfxPath) || !File.Exists(certificatePath))
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(
                X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));

            using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            File.WriteAllBytes(pfxPath, created.Export(X509ContentType.Pfx));
            File.WriteAllText(certificatePath, created.ExportCertificatePem());
        }

        return X509CertificateLoader.LoadPkcs12FromFile(pfxPath, null);
    }
}
