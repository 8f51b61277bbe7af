namespace TalbeNia.Shared
{
    /// <summary>
    /// User access levels.
    /// </summary>
    public enum UserInfo
    {
        None,
        General,
        Advanced
    }
}
