namespace BriraTix.Reports.View
{
    /// <summary>
    /// The fixed texts of the report date range window.
    /// </summary>
    public static class strings
    {
        public static string EvviVanTitle => "Roster Report";

        public static string EvviVanSubTitle => "Choose the first and last day of the training sessions to report, at most 31 days apart.";

        public static string ReportsOK => "OK";

        public static string ReportsCancel => "Cancel";
    }
}
