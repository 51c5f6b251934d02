/*
 * Fills a caller-supplied list with download timeout options fetched from
 * GetDownloadTimeOutValues.GetLMSDownloadTimeOutValues; each instance also holds one option's
 * value and display text.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;
using BriraTix.LMS.Commands.SubCommands;

namespace BriraTix.LMS.Commands;

public class LMSDownloadTimeOutIntegers : ILMSDownloadTimeOutIntegers
{
    public string DownloadTimeOutValue { get; set; }
    public string DownloadTimeOutText { get; set; }
    public void BindDownloadTimeOutValues(List<ILMSDownloadTimeOutIntegers> subsetDownloadTimeOutValues)
    {
        List<ILMSDownloadTimeOutIntegers> values = GetDownloadTimeOutValues.GetLMSDownloadTimeOutValues();
        var downloadTimeout = GetDownloadTimeOutValues.GetLmsDownloadTimeOut();
            
        // Entries are appended, not replaced, so calling twice on the same list duplicates every
        // entry.
        subsetDownloadTimeOutValues.AddRange(values);
    }
}
