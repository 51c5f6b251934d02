namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The roles a sign-in grants. Guest, Restricted and Administrator are numbered 0 to 2, lowest
    /// right first.
    /// </summary>
    public enum RoleTypes
    {
        Guest,
        Restricted,
        Administrator,

        /// <summary>
        /// The names the screens check. The administrator sign-in is the only one that opens the
        /// technician, settings, user and facilitator screens; the download password (asked for by
        /// the change-settings screen) grants Restricted.
        /// </summary>
        Admin = Administrator,
        TECHNICIAN = Administrator,
        SUPERUSER = Administrator,
        LMSAdmin = Administrator,
        UserView = Administrator,
        Passive = Administrator,
        ROLE_COURSEDOWNLOADS = Administrator,
        ROLE_PASSWORD = Restricted
    }
}
