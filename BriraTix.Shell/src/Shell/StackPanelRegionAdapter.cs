using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;

namespace BriraTix.Shell
{
    /// <summary>
    /// Lets a StackPanel be a region (the footers): every view of the region is shown, in the order
    /// added, after the panel's own children.
    /// </summary>
    public class StackPanelRegionAdapter : RegionAdapterBase<StackPanel>
    {
        protected override void Adapt(IRegion region, StackPanel regionTarget)
        {
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (UIElement view in e.NewItems)
                    {
                        regionTarget.Children.Add(view);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (UIElement view in e.OldItems)
                    {
                        regionTarget.Children.Remove(view);
                    }
                }
            };
        }

        protected override IRegion CreateRegion() => new AllActiveRegion();
    }
}
