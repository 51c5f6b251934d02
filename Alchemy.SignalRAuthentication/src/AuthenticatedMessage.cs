/*
 * Carries a payload together with the UTC time it was signed and the hex HMAC covering both.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json;

namespace Alchemy.SignalRAuthentication
{
    public class AuthenticatedMessage<T>
    {
        public T Payload { get; set; }
        public DateTime TimestampUtc { get; set; }
        public string HmacSignature { get; set; }
    }
}
