using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Base of the view models built with their view: the view model becomes the view's data
    /// context and hands the view out, for a module to put in its region.
    /// </summary>
    public abstract class ViewModelBase : IViewModel, INotifyPropertyChanged
    {
        protected ViewModelBase(object view)
        {
            View = view;
            if (view is FrameworkElement element)
            {
                element.DataContext = this;
            }
        }

        public object View { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the change of the property the expression reads, e.g. () => Status.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }
    }
}
