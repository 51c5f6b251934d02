// Stands in for the Prism library (not served here): Prism.Regions, named places in the windows
// (set in XAML with prism:RegionManager.RegionName) that views are added to, removed from and
// navigated to by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Prism.Ioc;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
    }

    public interface IRegion
    {
        string Name { get; set; }

        /// <summary>The region manager the region is registered with; null until it is.</summary>
        IRegionManager RegionManager { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionManager Add(object view);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, Uri source);
    }

    public interface IRegionViewRegistry
    {
        /// <summary>The view, built by the container, appears in every region of that name, now and when one is made.</summary>
        void RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>Asked of a view and of its DataContext when a region navigates.</summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>A view (or its DataContext) whose KeepAlive is false leaves the region once deactivated.</summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            Hint = hint;
        }

        public string Hint { get; }
    }

    public class NavigationParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>Reads "a=1&amp;b=x" (a leading '?' allowed); values are unescaped strings.</summary>
        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                _values[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
        }

        /// <summary>The value, or null when the key is absent.</summary>
        public object this[string key] => _values.TryGetValue(key, out var value) ? value : null;
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri)
        {
            Uri = uri;
            var text = uri.OriginalString;
            var query = text.IndexOf('?');
            Parameters = new NavigationParameters(query < 0 ? null : text.Substring(query + 1));
        }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    /// <summary>A live view of a region's views, raising the changes of the list behind it.</summary>
    public class ViewsCollection : IViewsCollection
    {
        private readonly ObservableCollection<object> _items;

        public ViewsCollection(ObservableCollection<object> items)
        {
            _items = items;
            _items.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerator<object> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A region whose views are all active at once (any number may be active).</summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> _views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> _activeViews = new ObservableCollection<object>();

        public Region()
        {
            Views = new ViewsCollection(_views);
            ActiveViews = new ViewsCollection(_activeViews);
        }

        public string Name { get; set; }

        public IRegionManager RegionManager { get; set; }

        public IViewsCollection Views { get; }

        public IViewsCollection ActiveViews { get; }

        public virtual IRegionManager Add(object view)
        {
            if (_views.Contains(view))
            {
                throw new InvalidOperationException($"The view is already in region '{Name}'.");
            }
            _views.Add(view);
            return RegionManager;
        }

        public virtual void Remove(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));
            }
            _activeViews.Remove(view);
            _views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));
            }
            if (!_activeViews.Contains(view))
            {
                _activeViews.Add(view);
            }
        }

        public virtual void Deactivate(object view)
        {
            if (_activeViews.Remove(view) && !KeepAlive(view))
            {
                _views.Remove(view);
            }
        }

        private static bool KeepAlive(object view)
        {
            return (view as IRegionMemberLifetime)?.KeepAlive != false
                && ((view as FrameworkElement)?.DataContext as IRegionMemberLifetime)?.KeepAlive != false;
        }
    }

    /// <summary>A region with at most one active view: activating one deactivates the other.</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            var current = ActiveViews.FirstOrDefault();
            if (current != null && current != view)
            {
                Deactivate(current);
            }
            base.Activate(view);
        }
    }

    /// <summary>A region whose views are active as soon as they are added.</summary>
    public class AllActiveRegion : Region
    {
        public override IRegionManager Add(object view)
        {
            var regionManager = base.Add(view);
            Activate(view);
            return regionManager;
        }

        public override void Deactivate(object view)
        {
            throw new InvalidOperationException("A view in an all-active region cannot be deactivated.");
        }
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager _regionManager;
        private readonly List<IRegion> _regions = new List<IRegion>();

        public RegionCollection(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        /// <summary>Throws KeyNotFoundException when no region of that name is registered.</summary>
        public IRegion this[string regionName]
        {
            get
            {
                RegionManager.UpdateRegions();
                return Find(regionName) ?? throw new KeyNotFoundException($"The region manager does not contain the region '{regionName}'.");
            }
        }

        public void Add(IRegion region)
        {
            if (Find(region.Name) != null)
            {
                throw new ArgumentException($"Region with the given name is already registered: {region.Name}");
            }
            _regions.Add(region);
            region.RegionManager = _regionManager;
        }

        public bool Remove(string regionName)
        {
            var region = Find(regionName);
            if (region == null)
            {
                return false;
            }
            _regions.Remove(region);
            region.RegionManager = null;
            return true;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            RegionManager.UpdateRegions();
            return Find(regionName) != null;
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            RegionManager.UpdateRegions();
            return _regions.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IRegion Find(string regionName) => _regions.FirstOrDefault(r => r.Name == regionName);
    }

    public class RegionViewRegistry : IRegionViewRegistry
    {
        private readonly IContainerProvider _container;
        private readonly List<(string RegionName, Type ViewType)> _registrations = new List<(string, Type)>();
        private readonly List<WeakReference<IRegion>> _regions = new List<WeakReference<IRegion>>();

        public RegionViewRegistry(IContainerProvider container)
        {
            _container = container;
        }

        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            _registrations.Add((regionName, viewType));
            _regions.RemoveAll(r => !r.TryGetTarget(out _));
            foreach (var weakRegion in _regions.ToList())
            {
                if (weakRegion.TryGetTarget(out var region) && region.Name == regionName)
                {
                    region.Add(_container.Resolve(viewType));
                }
            }
        }

        /// <summary>Fills a newly made region with the views registered for its name.</summary>
        internal void Populate(IRegion region)
        {
            _regions.Add(new WeakReference<IRegion>(region));
            foreach (var registration in _registrations.Where(r => r.RegionName == region.Name).ToList())
            {
                region.Add(_container.Resolve(registration.ViewType));
            }
        }
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        /// <summary>Elements named as regions whose region is not yet made or not yet registered.</summary>
        private static readonly List<WeakReference<DependencyObject>> PendingElements = new List<WeakReference<DependencyObject>>();

        /// <summary>Elements whose region is registered with a region manager.</summary>
        private static readonly List<WeakReference<DependencyObject>> RegisteredElements = new List<WeakReference<DependencyObject>>();

        private static readonly ConditionalWeakTable<DependencyObject, IRegion> CreatedRegions = new ConditionalWeakTable<DependencyObject, IRegion>();

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; }

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);

        public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

        /// <summary>
        /// Drops the regions whose element no longer reaches their region manager, then makes the
        /// regions of the elements named so far and registers each with the region manager found up
        /// its element tree; one with none found yet is tried again later.
        /// </summary>
        public static void UpdateRegions()
        {
            // Regions are made on the UI thread; a look-up from a worker thread sees those made so far.
            if (System.Windows.Threading.Dispatcher.FromThread(System.Threading.Thread.CurrentThread) == null)
            {
                return;
            }
            DropUnreachableRegions();
            foreach (var weakElement in PendingElements.ToList())
            {
                if (!weakElement.TryGetTarget(out var element))
                {
                    PendingElements.Remove(weakElement);
                }
                else if (element.CheckAccess())
                {
                    TryCreateRegion(element);
                }
            }
        }

        /// <summary>
        /// Shows the view named by the Uri's path in the region, with the Uri's query as parameters:
        /// a view already there of that type name is used again unless it (or its DataContext)
        /// declines, else the one registered under that name is built and added.
        /// </summary>
        public void RequestNavigate(string regionName, Uri source)
        {
            if (!Regions.ContainsRegionWithName(regionName))
            {
                return;
            }
            try
            {
                Navigate(Regions[regionName], source);
            }
            catch (Exception ex)
            {
                // As with Prism, a failed navigation is not thrown to the caller.
                Trace.TraceError($"Navigation of region '{regionName}' to '{source}' failed: {ex}");
            }
        }

        private static void Navigate(IRegion region, Uri source)
        {
            var context = new NavigationContext(source);
            var contract = source.OriginalString.Split('?')[0];

            foreach (var activeView in region.ActiveViews.ToList())
            {
                ForViewAndDataContext(activeView, aware => aware.OnNavigatedFrom(context));
            }

            var view = region.Views.FirstOrDefault(v =>
                (v.GetType().Name == contract || v.GetType().FullName == contract)
                && (v as INavigationAware)?.IsNavigationTarget(context) != false
                && ((v as FrameworkElement)?.DataContext as INavigationAware)?.IsNavigationTarget(context) != false);
            if (view == null)
            {
                view = ContainerLocator.Container.Resolve(typeof(object), contract);
                region.Add(view);
            }
            region.Activate(view);
            ForViewAndDataContext(view, aware => aware.OnNavigatedTo(context));
        }

        private static void ForViewAndDataContext(object view, Action<INavigationAware> action)
        {
            if (view is INavigationAware viewAware)
            {
                action(viewAware);
            }
            if ((view as FrameworkElement)?.DataContext is INavigationAware dataContextAware && dataContextAware != view)
            {
                action(dataContextAware);
            }
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || System.ComponentModel.DesignerProperties.GetIsInDesignMode(element))
            {
                return;
            }
            PendingElements.Add(new WeakReference<DependencyObject>(element));
            if (element is FrameworkElement frameworkElement)
            {
                // A region whose element never meets a region manager is still made once shown.
                frameworkElement.Loaded += (s, args) =>
                {
                    DropUnreachableRegions();
                    TryCreateRegion(frameworkElement, true);
                };
            }
        }

        private static void TryCreateRegion(DependencyObject element, bool loaded = false)
        {
            var regionManager = FindRegionManager(element);
            if (!CreatedRegions.TryGetValue(element, out var region))
            {
                if (regionManager == null && !loaded)
                {
                    return;
                }
                var container = ContainerLocator.Container;
                var adapter = container.Resolve<RegionAdapterMappings>().GetMapping(element.GetType());
                region = adapter.Initialize(element, GetRegionName(element));
                CreatedRegions.Add(element, region);
                if (regionManager != null)
                {
                    Register(element, region, regionManager);
                }
                ((RegionViewRegistry)container.Resolve<IRegionViewRegistry>()).Populate(region);
            }
            else if (regionManager != null && PendingElements.Any(w => w.TryGetTarget(out var target) && target == element))
            {
                Register(element, region, regionManager);
            }
        }

        private static void Register(DependencyObject element, IRegion region, IRegionManager regionManager)
        {
            PendingElements.RemoveAll(w => !w.TryGetTarget(out var target) || target == element);
            regionManager.Regions.Add(region);
            RegisteredElements.Add(new WeakReference<DependencyObject>(element));
        }

        /// <summary>
        /// Unregisters each region whose element can no longer reach the region manager that holds it
        /// (its view was removed or replaced), so that a new copy of the view can register its regions
        /// under the same names; the element waits for a region manager again. A region the code
        /// removed itself stays removed.
        /// </summary>
        private static void DropUnreachableRegions()
        {
            foreach (var weakElement in RegisteredElements.ToList())
            {
                if (!weakElement.TryGetTarget(out var element) || !CreatedRegions.TryGetValue(element, out var region) || region.RegionManager == null)
                {
                    RegisteredElements.Remove(weakElement);
                }
                else if (element.CheckAccess() && FindRegionManager(element) != region.RegionManager)
                {
                    region.RegionManager.Regions.Remove(region.Name);
                    RegisteredElements.Remove(weakElement);
                    PendingElements.Add(weakElement);
                }
            }
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (var current = element; current != null;
                 current = LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null))
            {
                var regionManager = GetRegionManager(current);
                if (regionManager != null)
                {
                    return regionManager;
                }
            }
            return null;
        }
    }
}
