namespace BriraTix.Core.Interface;

/// <summary>
/// Log message priority.
/// </summary>
public enum Priority
{
    /// <summary>
    /// Numbered 0 to 3 in declaration order.
    /// </summary>
    None,
    High,
    Medium,
    Low
}
