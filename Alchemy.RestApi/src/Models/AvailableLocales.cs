/*
 * Wraps the Locale list that RestTranslation.AvailableLocales deserializes a response into.
 */
using Alchemy.RestApi.Interfaces;
using System.Collections.Generic;

namespace Alchemy.RestApi.Models
{
    public sealed class AvailableLocales : IAvailableLocales
    {
        public List<Locale> locales { get; set; }
    }
}
