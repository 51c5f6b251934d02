namespace BriraTix.Core.Interface;

/// <summary>
/// Log message category.
/// </summary>
public enum Category
{
    /// <summary>
    /// Debug, Exception, Info and Warn are numbered 0 to 3; the later spellings follow.
    /// </summary>
    Debug,
    Exception,
    Info,
    Warn,
    General,
    Issue,
    API,
    User,

    /// <summary>
    /// Other spellings of the same four categories, equal to them.
    /// </summary>
    Question = Debug,
    Information = Info,
    Warning = Warn
}
