/*
 * Downloads installer packages over HTTPS and checks each one against an MD5 checksum published at
 * the same URL with ".md5" appended. DownloadFileAsync builds the URL from the metadata service's
 * base URL and fetches the checksum. It skips the transfer when a matching ".zip" copy already
 * exists; otherwise it streams the file to disk, verifies it and hands it to the zip conversion.
 * Each of those steps returns a FluentResults Result, and any failure goes through
 * HandleFailureResponse, which deletes the destination file. DownloadBlackBoxUpdateAsync runs the
 * same download-and-verify sequence inline from its own configuration keys, while
 * DownloadBlackboxVersionAsync fetches, parses and stores a version string; all HTTP traffic
 * shares one named client.
 */
using System.Net.Http;
using System.Security.Cryptography;
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Models;
using Alchemy.Player.UpdaterShared.Util;
using FluentResults;
using Microsoft.Extensions.Configuration;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    public class DownloadService : IDownloadService
    {
        /// <summary>
        /// Created once per service instance from the "ApiHostClient" registration and reused by
        /// every request method below, so they all share its settings.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly IConfiguration _configuration;
        private readonly ICustomLogger _logger;
        private readonly IUpdateMetadataService _updateMetaDataService;

        public DownloadService(IHttpClientFactory httpClientFactory, IConfiguration configuration, ICustomLogger logger, IUpdateMetadataService updateMetaDataService)
        {
            _httpClient = httpClientFactory.CreateClient("ApiHostClient");
            _configuration = configuration;
            _logger = logger;
            _updateMetaDataService = updateMetaDataService;
        }

        /// <summary>
        /// Steps run in a fixed order: validate the request, resolve the URL, fetch the checksum,
        /// check for an existing copy, download, verify, convert. The checksum is fetched before
        /// anything else because the existing-copy check needs it. Every failure returns Success =
        /// false with the first error's message, and no exception leaves this method.
        /// </summary>
        public async Task<DownloadResponse> DownloadFileAsync(DownloadRequest request, bool shouldChangeExtensionToZip = true)
        {
            try
            {
                if (!IsDownloadRequestValid(request))
                {
                    return HandleFailureResponse("Download request validation failed", request);
                }

                Result<Uri> downloadUriResult = GetDownloadUri(request.InstallerName);
                if (downloadUriResult.IsFailed)
                {
                    // A failed Result always carries at least one error, so Errors[0] is present;
                    // the generic text is used only when that error has no message.
                    return HandleFailureResponse(downloadUriResult.Errors[0]?.Message ?? "Failed at getting the download URL", request);
                }

                Uri downloadUrl = downloadUriResult.Value;

                Result<string> md5Result = await GetMd5FromRemoteUrl(new Uri($"{downloadUrl}.md5"));
                if (md5Result.IsFailed)
                {
                    return HandleFailureResponse(md5Result.Errors[0]?.Message ?? "Failed at getting the MD5 for the download file", request);
                }

                string expectedMd5 = md5Result.Value;

                // When a ".zip" copy of the destination already exists and matches the checksum,
                // the download, verify and convert block is skipped and the method still reports
                // success.
                if (!IsFileDownloaded(request.DestinationPath, expectedMd5))
                {
                    Result downloadResult = await DownloadFile(request.DestinationPath, downloadUrl);
                    if (downloadResult.IsFailed)
                    {
                        return HandleFailureResponse(downloadResult.Errors[0]?.Message ?? "Failed during file download", request);
                    }

                    // Verification runs on the freshly written file before it is converted, so a
                    // corrupt download is removed by HandleFailureResponse rather than being
                    // passed on.
                    Result validateMd5Result = ValidateFileMd5Hash(request.DestinationPath, expectedMd5);
                    if (validateMd5Result.IsFailed)
                    {
                        return HandleFailureResponse(validateMd5Result.Errors[0]?.Message ?? "Failed at validating the MD5 checksum", request);
                    }

                    if (shouldChangeExtensionToZip)
                    {
                        // IsFileDownloaded looks for the same path with a ".zip" extension on
                        // later calls, so this step is what lets a later request reuse the file.
                        Result convertFileToZipResult = ConvertTempFileToZip(request.DestinationPath);
                        if (convertFileToZipResult.IsFailed)
                        {
                            return HandleFailureResponse(convertFileToZipResult.Errors[0]?.Message ?? "Failed at converting the temp file into a zip", request);
                        }
                    }
                }

                // Only the directory is logged, because the final file name may differ from
                // DestinationPath after the conversion step.
                _logger.Log($"Downloaded file is ready at {Path.GetDirectoryName(request.DestinationPath)}", Category.Info, Priority.High);
                return new DownloadResponse
                {
                    Success = true,
                    Message = "Downloaded file is ready.",
                };
            }
            catch (Exception ex)
            {
                // Covers anything thrown outside the Result-returning helpers, such as a null
                // request property. The exception type name is kept in the message.
                return HandleFailureResponse($"Unexpected {ex.GetType().Name}: {ex.Message}", request);
            }
        }

        /// <summary>
        /// Performs download and verification inline rather than through the helpers. It never
        /// checks for an existing copy, so it always downloads. On success the ".md5" sidecar file
        /// is kept next to the download; on every failure after the directory is created, both
        /// files are removed.
        /// </summary>
        public async Task<DownloadResponse> DownloadBlackBoxUpdateAsync(DownloadRequest request)
        {
            string blackboxUrl = _configuration.GetValue<string>("BLACKBOX_AUTO_UPDATE_INSTALLER_URL");
            string blackboxDefaultInstallerName = _configuration.GetValue<string>("BLACKBOX_AUTO_UPDATE_DEFAULT_INSTALLER_NAME");

            // Rejects a missing, relative or non-https configured URL before any directory or file
            // is touched, so nothing needs deleting on this path.
            if (!Uri.TryCreate(blackboxUrl, UriKind.Absolute, out var baseUri) ||
                baseUri.Scheme != Uri.UriSchemeHttps)
            {
                string blackboxNotValidErrorMsg = $"Malformed BLACKBOX_AUTO_UPDATE_INSTALLER_URL configuration url.";
                _logger.Log(blackboxNotValidErrorMsg, Category.Exception, Priority.High);

                return new DownloadResponse
                {
                    Success = false,
                    Message = blackboxNotValidErrorMsg,
                };
            }

            var directoryUri = baseUri.AbsolutePath.EndsWith('/') ? baseUri : new Uri(baseUri, ".");

            // A null, empty or whitespace installer name falls back to the configured default
            // name.
            var downloadUrl = string.IsNullOrWhiteSpace(request.InstallerName)
                ? new Uri(directoryUri, blackboxDefaultInstallerName)
                : new Uri(directoryUri, request.InstallerName);

            var md5Url = new Uri(downloadUrl.ToString() + ".md5");

            // The checksum is written beside the download, e.g. "C:\x\bb.zip" gets
            // "C:\x\bb.zip.md5".
            string md5FilePath = request.DestinationPath + ".md5";

            try
            {
                // The directory must exist before the sidecar FileStream opens, which happens
                // before the installer is fetched.
                Directory.CreateDirectory(Path.GetDirectoryName(request.DestinationPath));


                _logger.Log($"Downloading MD5 file from: {md5Url}", Category.Info, Priority.Low);
                using (var md5Response = await _httpClient.GetAsync(md5Url).ConfigureAwait(false))
                {
                    // Returns without cleanup because neither file has been created yet at this
                    // point.
                    if (!md5Response.IsSuccessStatusCode)
                    {
                        var msg = $"Failed to retrieve MD5 file. Status: {md5Response.StatusCode}";
                        _logger.Log(msg, Category.Error, Priority.High);
                        return new DownloadResponse { Success = false, Message = "Failed to retrieve MD5 file." };
                    }
                    using (var md5Stream = await md5Response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var md5FileStream = new FileStream(md5FilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await md5Stream.CopyToAsync(md5FileStream).ConfigureAwait(false);
                    }
                }

                _logger.Log($"[MD5 file saved to: {md5FilePath}", Category.Info, Priority.Low);
                // The expected hash is read back from the saved sidecar rather than from the
                // response, then trimmed and passed to Md5Helper.ExtractMd5.
                var md5Text = await File.ReadAllTextAsync(md5FilePath).ConfigureAwait(false);
                string expectedMd5 = Md5Helper.ExtractMd5(md5Text.Trim());
                _logger.Log($"[Expected MD5: {expectedMd5}", Category.Info, Priority.High);

                _logger.Log($"[Downloading ZIP from: {downloadUrl}", Category.Info, Priority.High);
                // ResponseContentRead waits until the whole body is buffered before returning, so
                // the copy below reads from memory rather than the network.
                using (var response = await _httpClient.GetAsync(downloadUrl, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        var msg = $"[HTTP request failed. Status code: {response.StatusCode}";
                        _logger.Log(msg, Category.Error, Priority.High);
                        // Only the sidecar exists at this point; the destination file has not been
                        // opened yet.
                        FileHandling.SafeDelete(md5FilePath, _logger, false);
                        return new DownloadResponse { Success = false, Message = "Failed to download file from server." };
                    }

                    using (var contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var fileStream = new FileStream(request.DestinationPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await contentStream.CopyToAsync(fileStream).ConfigureAwait(false);
                    }

                    _logger.Log("[ZIP download completed. Verifying MD5...", Category.Info, Priority.High);

                    // Runs after the write stream has been disposed, so the hash covers the fully
                    // flushed file.
                    if (!Md5Helper.VerifyFileMd5(request.DestinationPath, expectedMd5))
                    {
                        var msg = $"[MD5 mismatch. Expected: {expectedMd5}. Deleting files.";
                        _logger.Log(msg, Category.Error, Priority.High);

                        // Both files go on a mismatch so that no unverified installer or stale
                        // checksum remains for a later run.
                        FileHandling.SafeDelete(request.DestinationPath, _logger, false);
                        FileHandling.SafeDelete(md5FilePath, _logger, false);

                        return new DownloadResponse { Success = false, Message = "Downloaded file failed MD5 verification." };
                    }

                    _logger.Log("[MD5 verification: PASSED", Category.Info, Priority.High);
                }
            }
            catch (CryptographicException cryptoEx)
            {
                // Reached when hashing throws a CryptographicException. Each catch below removes
                // both files as well, and the more specific catches must stay ahead of the general
                // one.
                var msg = $"[Cryptographic error during MD5 verification (possibly FIPS enforced): {cryptoEx.Message}";
                _logger.Log(msg, Category.Error, Priority.High);
                FileHandling.SafeDelete(request.DestinationPath, _logger, false);
                FileHandling.SafeDelete(md5FilePath, _logger, false);
                return new DownloadResponse { Success = false, Message = "MD5 verification not permitted by system policy." };
            }
            catch (HttpRequestException httpEx)
            {
                var msg = $"[HTTP error: {httpEx.Message}";
                _logger.Log(msg, Category.Error, Priority.High);
                FileHandling.SafeDelete(request.DestinationPath, _logger, false);
                FileHandling.SafeDelete(md5FilePath, _logger, false);
                return new DownloadResponse { Success = false, Message = "Network error during download." };
            }
            catch (IOException ioEx)
            {
                var msg = $"[IOException during download/write: {ioEx.Message}";
                _logger.Log(msg, Category.Error, Priority.High);
                FileHandling.SafeDelete(request.DestinationPath, _logger, false);
                FileHandling.SafeDelete(md5FilePath, _logger, false);
                return new DownloadResponse { Success = false, Message = "Failed to save downloaded file." };
            }
            catch (Exception ex)
            {
                var msg = $"[Unexpected error during download: {ex.Message}";
                _logger.Log(msg, Category.Error, Priority.High);
                FileHandling.SafeDelete(request.DestinationPath, _logger, false);
                FileHandling.SafeDelete(md5FilePath, _logger, false);
                return new DownloadResponse { Success = false, Message = "Unexpected error while downloading file." };
            }

            // Only reached when the try block completes without returning, i.e. the MD5 check
            // passed.
            var logMsg = $"[Download completed and MD5 verified successfully: {request.DestinationPath}";
            _logger.Log(logMsg, Category.Info, Priority.High);

            return new DownloadResponse
            {
                Success = true,
                Message = "Download completed successfully.",
            };
        }

        /// <summary>
        /// Returns null on every failure instead of throwing, so callers only need a null check.
        /// Cancellation during the file write is caught by the outer handler and also yields null.
        /// </summary>
        public async Task<Version?> DownloadBlackboxVersionAsync(CancellationToken cancellationToken)
        {
            try
            {
                string versionUrl = _configuration.GetValue<string>("BLACKBOX_AUTO_UPDATE_VERSION_TXT_URL");
                
                if (string.IsNullOrWhiteSpace(versionUrl))
                {
                    _logger.Log("BLACKBOX_AUTO_UPDATE_VERSION_TXT_URL not configured", Category.Exception, Priority.High);
                    return null;
                }

                _logger.Log($"Downloading Blackbox version from: {versionUrl}", Category.Info, Priority.Low);

                try
                {
                    string versionText = await _httpClient.GetStringAsync(versionUrl, cancellationToken);
                    // Trimming drops surrounding whitespace such as a trailing newline: "1.2.3\n"
                    // becomes "1.2.3". Version.TryParse needs two to four numeric parts, so a bare
                    // "5" is rejected and returns null.
                    string trimmedVersion = versionText.Trim();
                    
                    if (Version.TryParse(trimmedVersion, out var version))
                    {
                        _logger.Log($"Successfully parsed Blackbox version: {version}", Category.Info, Priority.High);
                        
                        // Fixed location under the machine-wide application data folder;
                        // CreateDirectory does nothing if it already exists.
                        string blackboxDir = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            "Alchemy Systems", "Quatetro", "_Updates", "Pending", "Blackbox"
                        );
                        Directory.CreateDirectory(blackboxDir);
                        
                        string versionFilePath = Path.Combine(blackboxDir, "Version.txt");
                        // The trimmed text is saved rather than version.ToString(), so "1.02" is
                        // written as "1.02" even though the parsed Version reads 1.2.
                        await File.WriteAllTextAsync(versionFilePath, trimmedVersion, cancellationToken);
                        _logger.Log($"Saved version.txt to: {versionFilePath}", Category.Info, Priority.Low);
                        
                        return version;
                    }
                    else
                    {
                        _logger.Log($"Failed to parse version from text: '{trimmedVersion}'", Category.Exception, Priority.Low);
                        return null;
                    }
                }
                catch (HttpRequestException httpEx)
                {
                    _logger.Log($"HTTP error downloading version: {httpEx.Message}", Category.Error, Priority.High);
                    return null;
                }
                catch (TaskCanceledException)
                {
                    _logger.Log("Version download cancelled or timed out", Category.Exception, Priority.Low);
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                _logger.Log($"Error in DownloadBlackboxVersionAsync: {ex.Message}", Category.Error, Priority.High);
                return null;
            }
        }

        /// <summary>
        /// Deletes DestinationPath itself, not its ".zip" variant, so an earlier converted copy
        /// survives a failed request.
        /// </summary>
        private DownloadResponse HandleFailureResponse(string errorMessage, DownloadRequest request)
        {
            FileHandling.SafeDelete(request.DestinationPath, _logger, false);
            return new DownloadResponse
            {
                Success = false,
                Message = errorMessage,
            };
        }

        /// <summary>
        /// The result value becomes DownloadFileAsync's expected hash. A FormatException gets its
        /// own message; any other exception is reduced to a generic failure without details in the
        /// returned error.
        /// </summary>
        private async Task<Result<string>> GetMd5FromRemoteUrl(Uri remoteURL)
        {
            try
            {
                _logger.Log($"Downloading MD5 file from: {remoteURL}", Category.Info, Priority.Low);
                using (var response = await _httpClient.GetAsync(remoteURL).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        _logger.Log($"Failed to retrieve MD5 file. Status: {response.StatusCode}", Category.Error, Priority.High);
                        return Result.Fail("Failed to retrieve MD5 file.");
                    }

                    string md5Text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Guards ExtractMd5 against a null body by passing an empty string instead.
                    string md5File = md5Text?.Trim() ?? "";
                    string md5 = Md5Helper.ExtractMd5(md5File);

                    _logger.Log($"Retrieved expected MD5: {md5} from {remoteURL}", Category.Info, Priority.High);
                    return Result.Ok(md5);
                }
            }
            catch (FormatException ex)
            {
                _logger.Log($"Response did not contain an MD5 string: {ex.Message}", Category.Error, Priority.High);
                return Result.Fail("Response did not contain an MD5 string");
            }
            catch (HttpRequestException httpEx)
            {
                _logger.Log($"HTTP request failed during download: {httpEx.Message}", Category.Error, Priority.High);
                return Result.Fail("HTTP request failed during download: " + httpEx.Message);
            }
            catch (Exception ex)
            {
                _logger.Log($"Unexpected {ex.GetType().Name} reading MD5 file: {ex.Message}", Category.Error, Priority.High);
                return Result.Fail($"Unable to obtain MD5");
            }
        }

        private Result<Uri> GetDownloadUri(string filename)
        {
            var baseUrl = _updateMetaDataService.GetBaseUrl();
            string defaultInstallerName = _configuration.GetValue<string>("PLAYER_AUTO_UPDATE_DEFAULT_INSTALLER_NAME");

            if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out var baseUri) ||
                baseUri.Scheme != Uri.UriSchemeHttps)
            {
                // The failure is returned instead of thrown, so DownloadFileAsync puts this text
                // in the response message.
                return Result.Fail("Invalid PLAYER_AUTO_UPDATE_URL configuration url.");
            }

            var directoryUri = baseUri.AbsolutePath.EndsWith('/') ? baseUri : new Uri(baseUri, ".");

            var downloadUrl = string.IsNullOrWhiteSpace(filename)
                ? new Uri(directoryUri, defaultInstallerName)
                : new Uri(directoryUri, filename);

            return Result.Ok(downloadUrl);
        }

        /// <summary>
        /// Only DestinationPath is required; an empty InstallerName is allowed because
        /// GetDownloadUri substitutes the default name.
        /// </summary>
        private bool IsDownloadRequestValid(DownloadRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.DestinationPath))
            {
                _logger.Log("Destination path must be provided.", Category.Exception, Priority.High);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used both after a fresh download and by IsFileDownloaded. The file is not deleted here;
        /// DownloadFileAsync removes it through HandleFailureResponse, while IsFileDownloaded just
        /// treats a failure as "not downloaded".
        /// </summary>
        private Result ValidateFileMd5Hash(string filePath, string expectedMd5)
        {
            try
            {
                _logger.Log($"Validating {filePath} MD5 hash", Category.Info, Priority.Verbose);

                if (!Md5Helper.VerifyFileMd5(filePath, expectedMd5))
                {
                    _logger.Log($"MD5 Validation failed. Expected: {expectedMd5}. Deleting file.", Category.Error, Priority.High);
                    return Result.Fail("Downloaded file failed MD5 verification.");
                }

                return Result.Ok();
            }
            catch (CryptographicException cryptoEx)
            {
                _logger.Log($"Cryptographic error during MD5 verification (possibly FIPS enforced): {cryptoEx.Message}", Category.Error, Priority.High);
                return Result.Fail("MD5 verification not permitted by system policy.");
            }
            catch (Exception ex)
            {
                _logger.Log($"Unexpected {ex.GetType().Name} validating file Md5 checksum: {ex.Message}", Category.Error, Priority.High);
                return Result.Fail("Unable to validate Md5 checksum");
            }
        }

        /// <summary>
        /// Creates the target directory only after a successful status, so a refused request leaves
        /// nothing on disk.
        /// </summary>
        private async Task<Result> DownloadFile(string filePath, Uri downloadUrl)
        {
            try
            {
                _logger.Log($"Downloading at {filePath} from ${downloadUrl}", Category.Info, Priority.Verbose);
                using (var response = await _httpClient.GetAsync(downloadUrl, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        _logger.Log($"HTTP request failed. Status code: {response.StatusCode}", Category.Error, Priority.High);
                        return Result.Fail("Failed to download file from server.");
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                    using (var contentStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await contentStream.CopyToAsync(fileStream).ConfigureAwait(false);
                    }
                    return Result.Ok();
                }
            }
            catch (IOException ioEx)
            {
                _logger.Log($"IO error saving download to {filePath}: {ioEx.Message}", Category.Error, Priority.High);
                return Result.Fail("Failed to save downloaded file.");
            }
            catch (HttpRequestException httpEx)
            {
                _logger.Log($"HTTP request failed during download: {httpEx.Message}", Category.Error, Priority.High);
                return Result.Fail($"HttpRequestException: {httpEx.Message}");
            }
            catch (Exception ex)
            {

                _logger.Log($"Unexpected {ex.GetType().Name} during download to {filePath}: {ex.Message}", Category.Error, Priority.High);
                return Result.Fail($"Unexpected {ex.GetType().Name} while downloading file.");
            }
        }

        /// <summary>
        /// Wraps FileHandling.ChangeFileExtensionToZip so that its exceptions become a failed
        /// Result, which DownloadFileAsync then turns into a response.
        /// </summary>
        private Result ConvertTempFileToZip(string tempFilePath)
        {
            try
            {
                _logger.Log($"Converting {tempFilePath} to a zip file", Category.Info, Priority.Verbose);
                FileHandling.ChangeFileExtensionToZip(tempFilePath);
                return Result.Ok();
            }
            catch (IOException ex)
            {
                _logger.Log($"IOException during conversion {tempFilePath} into zip: {ex.Message}", Category.Error, Priority.High);
                return Result.Fail("Failed to convert temp file into a zip file.");
            }
            catch (Exception ex)
            {
                _logger.Log($"Unexpected {ex.GetType().Name} during conversion {tempFilePath} into zip: {ex.Message}", Category.Error, Priority.High);
                return Result.Fail($"Unexpected error while downloading file.");
            }
        }

        private bool IsFileDownloaded(string fileDestinationPath, string expectedMd5)
        {
            string filePath = Path.ChangeExtension(fileDestinationPath, "zip");
            return File.Exists(filePath) && ValidateFileMd5Hash(filePath, expectedMd5).IsSuccess;
        }
    }
}
