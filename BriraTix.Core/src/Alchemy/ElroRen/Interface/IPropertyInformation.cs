/*
 * One tracked property: its name, current and original values, and a changed flag.
 */
namespace BriraTix.Core.Interface
{
    public interface IPropertyInformation
    {
        bool IsChanged { get; set; }
        string Name { get; set; }
        object Value { get; set; }
        object OriginalValue { get; set; }
    }
}
