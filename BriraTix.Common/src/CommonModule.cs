/*
 * A Prism module that registers nothing and, on initialization, resolves the event aggregator,
 * turning any resolution failure into an exception that names the module.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System;

namespace BriraTix.Common;

[Module(ModuleName = "CommonModule")]
public class CommonModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {

    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        try
        {
            IEventAggregator eventAggregator = containerProvider.Resolve<IEventAggregator>();
        }
        catch (Exception ex)
        {
            // The original error is kept as the inner exception.
            throw new Exception($"Initialization Failed for {GetType().Name}", ex);
        }
    }
}
