/*
 * Holds one tracked property for ModelBase: its name, its current value, a separate original
 * value, and a changed flag that starts false.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Core.Model
{
    public class PropertyInformation : IPropertyInformation
    {
        public PropertyInformation()
        {
           IsChanged = false;
        }

        public object Value { get; set; }
        public object OriginalValue { get; set; }

        public string Name { get; set; }
        public bool IsChanged { get; set; }
    }
}
