namespace BriraTix.Core.Infrastructure;

/// <summary>
/// Kinds of tokens read from HTML text.
/// </summary>
internal enum HtmlTokenType
{
    OpeningTagStart,
    ClosingTagStart,
    TagEnd,
    EmptyTagEnd,
    EqualSign,
    Name,
    Atom,
    Text,
    Comment,
    /// <summary>
    /// Marks the end of the input text.
    /// </summary>
    EOF
}
