/*
 * Implements IPhoneNumber with two strings: a name label and the number itself.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class PhoneNumber : IPhoneNumber
    {
        public string name { get; set; }
        public string number { get; set; }
    }
}
