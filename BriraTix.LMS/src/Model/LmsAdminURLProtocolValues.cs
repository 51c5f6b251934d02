/*
 * Supplies the URL protocol choices for the admin settings. BindLmsProtocolValues appends one
 * option whose value is https and whose display text is the IMessages message for the key https.
 * Entries go onto the caller's list, so repeated calls add duplicates, and an exception is logged
 * with nothing added.
 */
using System;
using System.Collections.Generic;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.LMS.Model
{
    class LmsAdminURLProtocolValues : ILmsAdminURLProtocolValues
    {
        public string  lmsURLProtocolValue { get; set; }
        public string  lmsURLProtocolText { get; set; }
        public void BindLmsProtocolValues(IContainerProvider containerProvider,List<ILmsAdminURLProtocolValues> lmsProtocolValues)
        {
            try
            {
                IMessages _msgCofig = containerProvider.Resolve<IMessages>();
                LmsAdminURLProtocolValues LmsAdminURLProtocolValues = new LmsAdminURLProtocolValues
                {
                    lmsURLProtocolValue = "https",
                    lmsURLProtocolText = _msgCofig.getMessage("https")
                };
                lmsProtocolValues.Add(LmsAdminURLProtocolValues);
            }
            catch (Exception e)
            {
                containerProvider.Resolve<ICustomLogger>().LogException(e);
            }
        }
    }
}
