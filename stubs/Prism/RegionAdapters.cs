// Stands in for the Prism library (not served here): the region adapters of Prism.Regions, which
// keep a control's content or items in step with its region's views.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Prism.Regions
{
    /// <summary>
    /// Controls are tied to new regions as Prism's adapters do, except that no region behaviors are
    /// attached; a region is filled from the view registry by RegionManager instead.
    /// </summary>
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        public IRegion Initialize(object regionTarget, string regionName)
        {
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, (T)regionTarget);
            return region;
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (_mappings.ContainsKey(controlType))
            {
                throw new InvalidOperationException($"A region adapter is already registered for {controlType}.");
            }
            _mappings[controlType] = adapter;
        }

        /// <summary>The adapter for the control's type or the nearest base type that has one.</summary>
        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                if (_mappings.TryGetValue(type, out var adapter))
                {
                    return adapter;
                }
            }
            throw new KeyNotFoundException($"No region adapter is registered for {controlType}.");
        }
    }

    /// <summary>Shows the region's one active view as the control's content.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            if (regionTarget.Content != null)
            {
                throw new InvalidOperationException("A ContentControl that has content cannot be a region.");
            }
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            // A view added to a region with no active view becomes the active one.
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                {
                    region.Activate(e.NewItems[0]);
                }
            };
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>Shows all the region's views as the control's items.</summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            // This stub rejects an ItemsControl that already has items, whereas Prism moves those
            // items into the region and clears them before setting ItemsSource.
            if (regionTarget.Items.Count > 0 || regionTarget.ItemsSource != null)
            {
                throw new InvalidOperationException("An ItemsControl that has items cannot be a region.");
            }
            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion() => new AllActiveRegion();
    }

    /// <summary>Shows the region's views as the selector's items; the selected item is the active view.</summary>
    public class SelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            if (regionTarget.Items.Count > 0 || regionTarget.ItemsSource != null)
            {
                throw new InvalidOperationException("A Selector that has items cannot be a region.");
            }
            regionTarget.ItemsSource = region.Views;
            var updating = false;
            regionTarget.SelectionChanged += (s, e) =>
            {
                if (updating || e.OriginalSource != regionTarget)
                {
                    return;
                }
                updating = true;
                foreach (var item in e.RemovedItems.Cast<object>().Where(region.ActiveViews.Contains))
                {
                    region.Deactivate(item);
                }
                foreach (var item in e.AddedItems.Cast<object>().Where(region.Views.Contains))
                {
                    region.Activate(item);
                }
                updating = false;
            };
            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                if (updating)
                {
                    return;
                }
                updating = true;
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    regionTarget.SelectedItem = e.NewItems[0];
                }
                else if (e.OldItems != null && e.OldItems.Contains(regionTarget.SelectedItem))
                {
                    regionTarget.SelectedItem = null;
                }
                updating = false;
            };
        }

        /// <summary>
        /// In this stub a Selector gets a single-active region; Prism gives it a plain Region,
        /// where more than one view can be active.
        /// </summary>
        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }
}
