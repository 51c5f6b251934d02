/*
 * One participant in a course report: names, ids, battery level, status flags, score and answers
 * grouped by question group.
 */
using System.Collections.Generic;

namespace Alchemy.WebView.Models;

public class UserModel
{
    public string Name { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string UserId { get; set; }

    public string RemoteId { get; set; }

    public string BatteryLevel { get; set; }

    /// <summary>
    /// Active, Complete, Passed and Score are nullable, so they stay null when unset.
    /// </summary>
    public bool? Active { get; set; }

    public bool? Complete { get; set; }

    public bool? Passed { get; set; }

    public float? Score { get; set; }

    public List<UserAnswerModel> UserAnswers { get; set; }
}
