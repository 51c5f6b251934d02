/*
 * Base for models: change notification before and after edits, revertible change tracking, a GUID
 * and creation time, and XML round-tripping.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace BriraTix.Core.Interface {
    public interface IModelBase : INotifyPropertyChanged, INotifyPropertyChanging, IRevertibleChangeTracking
    {
        Guid ModelGuid {
            get; set;
        }

        DateTime CreatedDateTime {
            get; set;
        }

        bool IsNew { get; set; }

        void FromXml(XElement xml);
        XElement ToXml();
    }
}
