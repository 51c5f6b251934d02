/*
 * Signs payloads and checks received ones with HMAC-SHA256, keyed by a shared secret read from a
 * machine-wide file, or generated and written there when the file is missing, then cached per
 * instance. Creating and validating a message both turn the payload's JSON plus its round-trip
 * timestamp into one string for GenerateHmac, so two sides agree only when they read the same
 * secret and serialize the payload identically. Validation also rejects timestamps too far from
 * the current UTC time.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Alchemy.SignalRAuthentication
{    

    public class SignalRAuthenticationHelper
    {
        /// <summary>
        /// Static, so one lock is shared by every instance, while the cached secret it guards is
        /// per instance.
        /// </summary>
        private static readonly object _lockObject = new object();
        private readonly string _sharedSecretPath;
        private readonly ISignalRLogger _logger;
        /// <summary>
        /// Null until the first successful GetSharedSecret call; an empty value counts as not
        /// cached and causes another read.
        /// </summary>
        private string _cachedSecret;
        
        public SignalRAuthenticationHelper(ISignalRLogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _sharedSecretPath = GetSecretFilePath();
            _logger.LogInfo($"SignalRAuthenticationHelper initialized. Secret path: {_sharedSecretPath}");
        }
        
        public string GetSharedSecret()
        {
            lock (_lockObject)
            {
                if (!string.IsNullOrEmpty(_cachedSecret))
                    return _cachedSecret;
                
                try
                {
                    if (File.Exists(_sharedSecretPath))
                    {
                        // Trim removes surrounding whitespace such as a trailing newline, which
                        // would otherwise become part of the HMAC key.
                        _cachedSecret = File.ReadAllText(_sharedSecretPath).Trim();
                        _logger.LogInfo("Shared secret loaded from file");
                        return _cachedSecret;
                    }

                    _cachedSecret = CreateSharedSecret();
                    return _cachedSecret;
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    _logger.LogError($"Failed to get shared secret: {ex.Message}");
                    throw;
                }
            }
        }
        
        private string CreateSharedSecret()
        {
            try
            {
                // 16 random bytes give a 32-character lowercase hex string; GenerateHmac keys on
                // this text's UTF-8 bytes, not on the decoded bytes.
                var secret = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                File.WriteAllText(_sharedSecretPath, secret);
                
                _logger.LogInfo("New shared secret generated and saved");
                _logger.LogInfo($"Secret file created at: {_sharedSecretPath}");
                
                // Attributes are set after the write; a failure here is only logged and the new
                // secret is still returned.
                SetRestrictedFilePermissions(_sharedSecretPath);
                
                return secret;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                _logger.LogError($"Failed to create shared secret: {ex.Message}");
                throw;
            }
        }

        public AuthenticatedMessage<T> CreateAuthenticatedMessage<T>(T payload)
        {
            var message = new AuthenticatedMessage<T>
            {
                Payload = payload,
                TimestampUtc = DateTime.UtcNow
            };

            // The signature covers the payload and the timestamp together, so altering either in
            // transit makes validation fail.
            var json = SerializePayloadWithTimestamp(payload, message.TimestampUtc);
            message.HmacSignature = GenerateHmac(json);
            
            _logger.LogDebug($"Authenticated message created. Timestamp (UTC): {message.TimestampUtc:O}");
            
            return message;
        }
        
        public bool ValidateAuthenticatedMessage<T>(AuthenticatedMessage<T> message, int maxAgeMinutes = 2)
        {
            try
            {
                if (message == null || string.IsNullOrEmpty(message.HmacSignature))
                {
                    _logger.LogWarning("Validation failed: Message or HMAC signature is null");
                    return false;
                }

                //calculate timestamps age independent of system locale
                var messageAge = DateTime.UtcNow - message.TimestampUtc;
                // Math.Abs rejects timestamps in the future as well as the past: with the default
                // of 2, a message stamped 2.5 minutes ago fails and one stamped 1.5 minutes ahead
                // passes.
                if (Math.Abs(messageAge.TotalMinutes) > maxAgeMinutes)
                {
                    _logger.LogWarning($"Validation failed: Message timestamp out of range. Age: {messageAge.TotalMinutes:F2} minutes (max: {maxAgeMinutes})");
                    return false;
                }

                // The received payload is serialized again, so the check passes only if that
                // reproduces the sender's JSON exactly.
                var json = SerializePayloadWithTimestamp(message.Payload, message.TimestampUtc);
                var expectedHmac = GenerateHmac(json);

                var isValid = FixedTimeEquals(expectedHmac, message.HmacSignature);
                
                if (isValid)
                {
                    _logger.LogInfo("Message validation successful");
                }
                else
                {
                    _logger.LogWarning("Validation failed: HMAC signature mismatch");
                }
                
                return isValid;
            }
            catch (Exception ex)
            {
                // Any exception, including a failure to read the secret, is turned into a false
                // result instead of propagating.
                _logger.LogException(ex);
                _logger.LogError($"Validation failed with exception: {ex.Message}");
                return false;
            }
        }
        
        public string GenerateHmac(string data)
        {
            var secret = GetSharedSecret();
            var secretBytes = Encoding.UTF8.GetBytes(secret);
            var dataBytes = Encoding.UTF8.GetBytes(data);

            using (var hmac = new HMACSHA256(secretBytes))
            {
                var hash = hmac.ComputeHash(dataBytes);
                // A 32-byte SHA-256 hash becomes 64 lowercase hex characters, the form
                // FixedTimeEquals compares against.
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
        
        private void SetRestrictedFilePermissions(string filePath)
        {
            try
            {
                File.SetAttributes(filePath, FileAttributes.Hidden | FileAttributes.System);
                _logger.LogInfo("File permissions set to restricted (Hidden + System)");
            }
            catch (Exception ex)
            {
                _logger.LogWarning($"Warning: Could not set restricted file permissions: {ex.Message}");
            }
        }

        private static bool FixedTimeEquals(string a, string b)
        {
            if (a == null || b == null)
                return false;
            
            if (a.Length != b.Length)
                return false;
            
            uint result = 0;
            for (int i = 0; i < a.Length; i++)
            {
                // Differences are OR-ed into result with no early exit, so the loop time depends
                // only on the length; for "ab" against "ac", 'b' XOR 'c' is 1 and the result is
                // false.
                result |= (uint)a[i] ^ (uint)b[i];
            }
            
            return result == 0;
        }

        private static string SerializePayloadWithTimestamp<T>(T payload, DateTime timestamp)
        {
            var payloadJson = JsonSerializer.Serialize(payload);
            // The O format also writes the DateTime Kind, a trailing Z for UTC, so the receiving
            // timestamp must keep the same ticks and Kind for this string to match.
            return $"{payloadJson}|{timestamp:O}";
        }

        private static string GetSecretFilePath()
        {
            // The machine-wide folder lets every process on the machine that uses this path share
            // one secret.
            var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var folder = Path.Combine(commonAppData, "Example Vendor", "PlayerUpdater");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "auth.config");
        }
    }
    
}
