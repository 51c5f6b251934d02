/*
 * Pairs a question's text with its answer text.
 */
namespace BriraTix.Core.Interface
{
    public interface IMissedQuestion
    {
        string Question { get; set; }
        string Answer { get; set; }
    }
}
