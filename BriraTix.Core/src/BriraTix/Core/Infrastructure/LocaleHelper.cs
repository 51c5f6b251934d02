/*
 * Converts an underscore-separated locale code to a hyphenated one and looks its display text up
 * through the messages service.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Core.Infrastructure
{
    public class LocaleHelper
    {
        public static string GetLocaleName(string locale)
        {
            IMessages messageSvc = ContainerLocator.Container.Resolve<IMessages>();
            return messageSvc.getMessage(locale.Replace("_", "-"));
        }
    }
}
