// Stand-in for the vendor's update file host: every file in the data folder is served at its path
// under it, e.g. data/updates/Player/Version.txt as GET /updates/Player/Version.txt (Version.txt,
// the installer and its .md5, WhatsNew.xml, Blackbox.zip and its .md5).
using Microsoft.Extensions.FileProviders;

namespace VendorCloud.Endpoints;

public static class UpdateFilesEndpoints
{
    public static void MapUpdateFiles(this IApplicationBuilder app, string dataFolder) =>
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(dataFolder),
            ServeUnknownFileTypes = true
        });
}
