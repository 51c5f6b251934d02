/*
 * Logging contract with one method per severity plus one for exceptions, used to report secret
 * handling and validation outcomes.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json;

namespace Alchemy.SignalRAuthentication
{
    public interface ISignalRLogger
    {
        void LogInfo(string message);
        void LogWarning(string message);
        void LogDebug(string message);
        void LogError(string message);
        void LogException(Exception exception);
    }
}
