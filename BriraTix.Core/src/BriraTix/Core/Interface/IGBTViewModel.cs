/*
 * View model contract named GBT. It holds navigation tooltips and a redirect URI, badge
 * registration visibility, show-on options, the facilitator requirement and identified
 * facilitator, upload statistics, a client logo URL, feed messages and an expander state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using BriraTix.Core.Infrastructure;

namespace BriraTix.Core.Interface
{
    public interface IGBTViewModel
    {
        string BackButtonTooltip { get; set; }
        string NextButtonTooltip { get; set; }
        string strRedirectViewURI { get; set; }
        Visibility BadgeRegistrationEnabled { get; set; }
        ObservableCollection<KeyValuePair<string, string>> ShowOnValues { get; set; }
        bool FacilitatorRequired { get; set; }
        string FacilitatorText { get; set; }
        IDbUser FacilitatorUser { get; set; }
        bool FacilitatorIsIdentified { get; set; }
        /// <summary>
        /// The upload date and record count are both kept as strings.
        /// </summary>
        string LastRecordUploadedDate { get; set; }
        string NoOfRecordsUploaded { get; set; }
        string ClientLogoURL { get; set; }
        /// <summary>
        /// FeedMessages and DefaultFeedMessages are separate collections of the Feed type.
        /// </summary>
        ObservableCollection<Feed> FeedMessages { get; set; }
        ObservableCollection<Feed> DefaultFeedMessages { get; set; }
        bool ExpenderState { get; set; }
    }
}
