/*
 * Wraps a list of Locale models under a single locales property.
 */
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Interfaces
{
    public interface IAvailableLocales
    {
        List<Models.Locale> locales { get; set; }
    }
}
