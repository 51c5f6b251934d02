/*
 * Downloads files with WebRequest and checks them against MD5 sidecar files. DownloadFileAsync
 * creates the target folder and streams the response to disk. It returns false when the request
 * fails or is cancelled, after deleting any partial file. IsValid returns false instead of
 * throwing when the digest is malformed or an IO error occurs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Service;

public class DownloadService : IDownloadService
{
  private const int BUFFER_SIZE = 4096;
  private static readonly Regex RgxMd5 = new Regex("^[a-f0-9]{32}$", RegexOptions.Compiled);
  public const string PENDING_PATH = @"C:\ProgramData\Alchemy Systems\Quatetro\_Updates\Pending";
  private readonly ICustomLogger _customLogger;

  public DownloadService(ICustomLogger customLogger)
  {
    _customLogger = customLogger;
  }

  public bool IsValid(string path, string md5Path)
  {
    try
    {
      var md5 = File.ReadAllLines(md5Path).FirstOrDefault() ?? string.Empty;
      // The sidecar's first line must be exactly 32 lowercase hex digits, so an uppercase digest
      // or trailing spaces fail here.
      if (!RgxMd5.IsMatch(md5))
      {
        return false;
      }

      string calculatedMd5;
      using (var hashAlg = MD5.Create())
      using (var fs = File.OpenRead(path))
      {
        // BitConverter gives text like "AB-CD-..."; removing the dashes and lowering the case puts
        // it in the sidecar's format for the comparison.
        calculatedMd5 = BitConverter.ToString(hashAlg.ComputeHash(fs)).Replace("-", string.Empty).ToLower();
      }

      return md5 == calculatedMd5;
    }
    catch (IOException)
    {
      return false;
    }
  }

  public async Task<bool> DownloadFileAsync(string url, string outputPath, CancellationToken cancelToken)
  {
    Directory.CreateDirectory(Path.GetDirectoryName(outputPath));

    var request = WebRequest.Create(url);
    try
    {
      WebResponse response;
      // Abort unblocks a pending GetResponseAsync, which then throws a WebException that is
      // handled below. The registration is disposed once the response arrives, so a later
      // cancellation reaches only CopyToAsync, through its token.
      using (cancelToken.Register(() => request.Abort()))
      {
        response = await request.GetResponseAsync();
      }

      using (response)
      {
        using (var inputStream = response.GetResponseStream())
        {
          using (var outputStream = File.Create(outputPath))
          {
            await inputStream.CopyToAsync(outputStream, BUFFER_SIZE, cancelToken);
          }
        }
      }

      return true;
    }
    catch (WebException ex)
    {
      _customLogger.LogException(ex);
      if (File.Exists(outputPath))
      {
        File.Delete(outputPath);
      }

      return false;
    }
    catch (TaskCanceledException)
    {
      if (File.Exists(outputPath))
      {
        File.Delete(outputPath);
      }

      return false;
    }
  }
}
