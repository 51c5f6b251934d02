/*
 * Keeps a model's property values in a thread-safe dictionary keyed by member name, where each
 * name is read from a lambda over T such as p => p.ModelGuid. Getters and setters go through
 * GetPropertyValue and SetPropertyValue, which fetch or create the entry via
 * GetPropertyInformation. A set that changes the value raises PropertyChanging, flags the entry
 * unless the model is still new, stores the value and raises PropertyChanged. IsChanged is true
 * when any entry carries that flag.
 */
using BriraTix.Core.Interface;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BriraTix.Core.Model
{
    [DataContract]
    public class ModelBase<T> where T : IModelBase
    {
        /// <summary>
        /// IsNew is still unset here and so reads as true, which keeps these two initial
        /// assignments from being flagged as changes.
        /// </summary>
        public ModelBase()
        {
            Properties = new ConcurrentDictionary<string, IPropertyInformation>();
            ModelGuid = Guid.NewGuid();
            CreatedDateTime = DateTime.UtcNow;
        }
        protected ConcurrentDictionary<string, IPropertyInformation> Properties { get; set; }

        public virtual void RejectChanges() { }

        /// <summary>
        /// ModelGuid and CreatedDateTime are assigned before IsNew, so whether they get flagged
        /// depends on this instance's IsNew before the merge.
        /// </summary>
        public virtual void Merge(T merge)
        {
            ModelGuid = merge.ModelGuid;
            CreatedDateTime = merge.CreatedDateTime;
            IsNew = merge.IsNew;
        }

        public virtual void FromXml(XElement xml) { }

        public virtual XElement ToXml()
        {
            return new XElement("ModelBase",
                                new XElement(GetPropertyName(p => p.CreatedDateTime), GetPropertyValue(p => p.CreatedDateTime)),
                                new XElement(GetPropertyName(p => p.ModelGuid), GetPropertyValue(p => p.ModelGuid).ToString()));
        }

        public Guid ModelGuid
        {
            get { return (Guid)GetPropertyValue(p => p.ModelGuid); }
            set { SetPropertyValue(p => p.ModelGuid, value); }
        }

        public DateTime CreatedDateTime
        {
            get { return (DateTime)GetPropertyValue(p => p.CreatedDateTime); }
            set { SetPropertyValue(p => p.CreatedDateTime, value); }
        }

        public bool IsNew
        {
            // An entry that was never set holds null, so a model counts as new until IsNew is
            // assigned.
            get { return (bool?)GetPropertyValue(p => p.IsNew) ?? true; }
            set { SetPropertyValue(p => p.IsNew, value); }
        }

        private bool GetChanged()
        {
            return Properties.Any(p => p.Value.IsChanged);
        }

        protected virtual void SetPropertyValue(Expression<Func<T, object>> property, object value)
        {

            var info = GetPropertyInformation(property);

            // Equals on the boxed values compares value types by content, so setting the same Guid
            // again raises no events.
            if (!Equals(info.Value, value))
            {
                OnPropertyChanging(property);

                // While the model is new, edits update the value without marking the entry
                // changed.
                if (!IsNew) info.IsChanged = true;

                info.Value = value;

                OnPropertyChanged(property);
            }
        }

        public object GetPropertyValue(Expression<Func<T, object>> property)
        {
            if (property == null) return null;

            return GetPropertyInformation(property)?.Value;
        }

        public IPropertyInformation GetPropertyInformation(Expression<Func<T, object>> property)
        {
            if (property == null) return null;

            // Any lookup, reads included, adds an entry with a null Value when the name is not yet
            // stored, while GetOrAdd hands back the existing entry if one is there.
            IPropertyInformation info = new PropertyInformation();
            info.Name = GetPropertyName(property);

            info = Properties.GetOrAdd(info.Name, info);

            return info;
        }

        public string GetPropertyName(Expression<Func<T, object>> property)
        {
            // A value-type member in an object-returning lambda is wrapped in a conversion, so p
            // => p.IsNew arrives as Convert(p.IsNew) and its operand is unwrapped to reach the
            // member. Reference-type members arrive as the member expression itself.
            var simpleExpression = property.Body as UnaryExpression;

            var memberExpression = simpleExpression != null ?
                                   (MemberExpression)simpleExpression.Operand :
                                   (MemberExpression)property.Body;

            return memberExpression.Member.Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(Expression<Func<T, object>> property)
        {
            if (property == null) return;

            var info = GetPropertyInformation(property);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info.Name));
        }

        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void OnPropertyChanging(Expression<Func<T, object>> property)
        {
            if (property == null) return;

            var info = GetPropertyInformation(property);
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(info.Name));
        }

        public bool IsChanged
        {
            get { return GetChanged(); }
        }

        public virtual void AcceptChanges()
        {
        }
    }
}
