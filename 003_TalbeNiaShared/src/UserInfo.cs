namespace TalbeNia.Shared
{
    /// <summary>
    /// User access levels.
    /// </summary>
    public enum UserInfo
    {
        None,
        General,
        Advanced,

        /// <summary>
        /// The unlicensed user.
        /// </summary>
        Guest = None,
        TRY_USER = None,
        /// <summary>
        /// The licensed user.
        /// </summary>
        USER = General,
        /// <summary>
        /// The service user, unlocked in the About box.
        /// </summary>
        Service = Advanced,
        ServiceCenter = Advanced
    }
}
