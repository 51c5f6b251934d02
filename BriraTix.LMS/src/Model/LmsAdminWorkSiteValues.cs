/*
 * Turns a comma-separated site string into list entries whose value and display text are both the
 * trimmed site name; for example, "siteA, siteB" appends siteA and siteB. An empty string or
 * consecutive commas yield entries with empty text. A null string throws inside the try, is
 * logged, and adds nothing.
 */
using System;
using System.Collections.Generic;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.LMS.Model
{
    public class LmsAdminWorkSiteValues : ILmsAdminWorkSiteValues
    {
        public string  lmsWorkSiteValue { get; set; }
        public string  lmsWorkSiteValueText { get; set; }
        public void BindLmsWorkSiteValues(IContainerProvider containerProvider,List<ILmsAdminWorkSiteValues> lmsWorkSiteValues, string strRoamingWebsite)
        {
            try
            {
                var roamingSites = strRoamingWebsite.Split(',');
                foreach (var site in roamingSites)
                {
                    LmsAdminWorkSiteValues lmsAdminWorkSiteValues = new LmsAdminWorkSiteValues
                    {
                        lmsWorkSiteValue = site.Trim(),
                        lmsWorkSiteValueText = site.Trim()
                    };
                    lmsWorkSiteValues.Add(lmsAdminWorkSiteValues);
                }
            }
            catch (Exception e)
            {
                containerProvider.Resolve<ICustomLogger>().LogException(e);
            }
        }
    }
}
