using System;
using System.Windows.Markup;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// XAML markup extension, {get:LocalizeString Key=...}: the text of a message key in the current
    /// language, read once when the view is built. Without a container (the designer) the key itself.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class LocalizeString : MarkupExtension
    {
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var container = ContainerLocator.Container;
            return container == null ? Key : container.Resolve<ILocalizationService>().GetLocalizedString(Key);
        }
    }
}
