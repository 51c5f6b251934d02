/*
 * Supplies the language choices for the display admin screen. Each instance holds one pair: a
 * culture name used as the value and localised display text. BindDisplayLanguageValues resolves
 * IMessages from the container and appends seven such pairs, in a fixed order, to a list the
 * caller owns.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Display.Model
{
    class DisplayAdminLanguageValues : IDisplayAdminLanguageValues
    {
        /// <summary>
        /// Culture name such as "fr-CA", in the language-region form .NET uses.
        /// </summary>
        public string displayLanguageValues { get; set; }
        /// <summary>
        /// Text read from IMessages by key, so its wording comes from the messages source and not
        /// from the culture name above.
        /// </summary>
        public string displayLanguageText { get; set; }

        /// <summary>
        /// The list is only appended to, never cleared, so calling this twice on the same list
        /// yields fourteen entries with each culture listed twice. The instance it is called on is
        /// left unchanged; only new instances go into the list.
        /// </summary>
        public void BindDisplayLanguageValues(IContainerProvider containerProvider, List<IDisplayAdminLanguageValues> displayLanguageModeValues)
        {
            IMessages messages = containerProvider.Resolve<IMessages>();
            DisplayAdminLanguageValues setupAdminLanguageModeValuesEn_US = new DisplayAdminLanguageValues { displayLanguageValues = "en-US", displayLanguageText = messages.getMessage("EnglishUs") };
            displayLanguageModeValues.Add(setupAdminLanguageModeValuesEn_US);

            DisplayAdminLanguageValues setupAdminLanguageModeValuesEs_US = new DisplayAdminLanguageValues { displayLanguageValues = "es-US", displayLanguageText = messages.getMessage("SpanishUs") };
            displayLanguageModeValues.Add(setupAdminLanguageModeValuesEs_US);

            DisplayAdminLanguageValues setupAdminLanguageModeValuesFr_CA = new DisplayAdminLanguageValues { displayLanguageValues = "fr-CA", displayLanguageText = messages.getMessage("FrenchCa") };
            displayLanguageModeValues.Add(setupAdminLanguageModeValuesFr_CA);

            DisplayAdminLanguageValues setupAdminLanguageModeValuesEs_MX = new DisplayAdminLanguageValues { displayLanguageValues = "es-MX", displayLanguageText = messages.getMessage("SpanishMX") };
            displayLanguageModeValues.Add(setupAdminLanguageModeValuesEs_MX);

            DisplayAdminLanguageValues setupAdminLanguageModeValuesDe_DE = new DisplayAdminLanguageValues { displayLanguageValues = "de-DE", displayLanguageText = messages.getMessage("GermanDE") };
            displayLanguageModeValues.Add(setupAdminLanguageModeValuesDe_DE);

            DisplayAdminLanguageValues setupAdminLanguageModeValuesPt_BR = new DisplayAdminLanguageValues { displayLanguageValues = "pt-BR", displayLanguageText = messages.getMessage("PortugueseBR") };
            displayLanguageModeValues.Add(setupAdminLanguageModeValuesPt_BR);

            DisplayAdminLanguageValues setupAdminLanguageModeValuesFrFR = new DisplayAdminLanguageValues { displayLanguageValues = "fr-FR", displayLanguageText = messages.getMessage("FrenchEU") };
            displayLanguageModeValues.Add(setupAdminLanguageModeValuesFrFR);
        }
    }
}
