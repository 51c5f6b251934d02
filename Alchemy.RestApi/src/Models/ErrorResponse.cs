/*
 * Implements IErrorResponse with plain auto-properties for an error id and message.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class ErrorResponse : IErrorResponse
    {
        public string id {  get; set; }
        public string message { get; set; }
    }
}
