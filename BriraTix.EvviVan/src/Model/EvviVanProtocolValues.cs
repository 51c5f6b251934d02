/*
 * Supplies the protocol choices for EvviVan transfers, each entry pairing a stored value with
 * display text looked up in IMessages.
 */
using BriraTix.Core.Interface;
using System.Collections.Generic;


namespace BriraTix.EvviVan.Model
{
    class EvviVanProtocolValues : IEvviVanProtocolValues
    {

        public string evviVanProtocolValue { get; set; }
        public string evviVanProtocolText { get; set; }

        /// <summary>
        /// Appends the https entry and then the ftps entry to the caller's list without clearing
        /// it, so a second call adds duplicates.
        /// </summary>
        public void BindEvviVanProtocolValues(IMessages messages, List<IEvviVanProtocolValues> evviVanProtocolValues)
        {
            EvviVanProtocolValues https = new EvviVanProtocolValues() { evviVanProtocolValue = "https", evviVanProtocolText = messages.getMessage("https") };
            evviVanProtocolValues.Add(https);
            EvviVanProtocolValues ftps = new EvviVanProtocolValues() { evviVanProtocolValue = "ftps", evviVanProtocolText = messages.getMessage("Ftps") };
            evviVanProtocolValues.Add(ftps);

        }
    }
}
