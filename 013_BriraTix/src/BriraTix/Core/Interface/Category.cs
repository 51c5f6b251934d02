namespace BriraTix.Core.Interface;

/// <summary>
/// Log message category.
/// </summary>
public enum Category
{
    /// <summary>
    /// Numbered 0 to 3 in declaration order.
    /// </summary>
    Debug,
    Exception,
    Info,
    Warn
}
