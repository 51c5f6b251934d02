/*
 * Checks that a message signed by one SignalRAuthenticationHelper is accepted by a second,
 * separate helper. It also checks that changing the payload, the signature or the timestamp, or
 * removing the signature, makes validation fail with exactly one warning. A correctly signed
 * message must still be refused when its timestamp is too old or lies in the future. Each helper
 * gets its own Log, which keeps warnings and drops every other level, so a test can count the
 * refusals a helper reported.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Alchemy.SignalRAuthentication;
using Xunit;

namespace BriraTix.Tests.Libs
{
    /// <summary>
    /// The updater service signs, the player validates, each with its own helper reading the one
    /// shared secret file (created on first use, as the programs do).
    /// </summary>
    public class SignalRAuthenticationTests
    {
        /// <summary>
        /// Only warnings are kept, so the tampering test can assert that each refusal is reported
        /// exactly once; info, debug, error and exception calls are dropped.
        /// </summary>
        private sealed class Log : ISignalRLogger
        {
            public readonly List<string> Warnings = new List<string>();
            public void LogInfo(string message) { }
            public void LogWarning(string message) => Warnings.Add(message);
            public void LogDebug(string message) { }
            public void LogError(string message) { }
            public void LogException(Exception exception) { }
        }

        /// <summary>
        /// The settable properties let the tampering case flip IsReady after the message has been
        /// signed.
        /// </summary>
        public class Status
        {
            public bool IsReady { get; set; }
            public string Message { get; set; }
        }

        [Fact]
        public void A_signed_message_is_accepted_by_another_helper()
        {
            // The signer and the validator share no object, so the signature can only match
            // through what each helper reads on its own.
            var message = new SignalRAuthenticationHelper(new Log()).CreateAuthenticatedMessage(new Status { IsReady = true, Message = "Blackbox ready" });

            Assert.True(new SignalRAuthenticationHelper(new Log()).ValidateAuthenticatedMessage(message));
        }

        [Theory]
        [InlineData("payload")]
        [InlineData("signature")]
        [InlineData("timestamp")]
        [InlineData("no signature")]
        public void A_tampered_message_is_refused(string tampered)
        {
            var log = new Log();
            var helper = new SignalRAuthenticationHelper(log);
            var message = helper.CreateAuthenticatedMessage(new Status { IsReady = false, Message = "Blackbox not ready" });

            switch (tampered)
            {
                case "payload": message.Payload.IsReady = true; break;
                // Dropping the first character and appending "0" keeps the length but shifts every
                // character, so the signature no longer matches.
                case "signature": message.HmacSignature = message.HmacSignature.Substring(1) + "0"; break;
                // Thirty seconds back is inside the window that the next test accepts at one
                // minute, so the refusal can only come from the signed timestamp text no longer
                // matching.
                case "timestamp": message.TimestampUtc = message.TimestampUtc.AddSeconds(-30); break;
                default: message.HmacSignature = null; break;
            }

            Assert.False(helper.ValidateAuthenticatedMessage(message));
            Assert.Single(log.Warnings);
        }

        [Theory]
        [InlineData(-1, true)]
        [InlineData(-3, false)]  // older than the two minutes allowed
        [InlineData(3, false)]   // from the future
        public void A_correctly_signed_message_is_refused_outside_its_time_window(int minutes, bool accepted)
        {
            var helper = new SignalRAuthenticationHelper(new Log());
            var payload = new Status { IsReady = true, Message = "Blackbox ready" };
            var timestamp = DateTime.UtcNow.AddMinutes(minutes);
            // The message is built by hand so its timestamp can be set freely. The signed text is
            // the payload JSON, a bar, then the round-trip ("O") timestamp, and the -1 minute case
            // is accepted only if this is the same text the validator signs.
            var message = new AuthenticatedMessage<Status>
            {
                Payload = payload,
                TimestampUtc = timestamp,
                HmacSignature = helper.GenerateHmac($"{JsonSerializer.Serialize(payload)}|{timestamp:O}")
            };

            Assert.Equal(accepted, helper.ValidateAuthenticatedMessage(message));
        }
    }
}
