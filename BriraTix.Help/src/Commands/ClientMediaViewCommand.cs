/*
 * Command that opens Windows Explorer at the client media location taken from the resolved
 * registry service. Any exception during that lookup or the launch is logged rather than thrown.
 */
using BriraTix.Core.Interface;
using System;
using System.Diagnostics;
using Prism.Ioc;

namespace BriraTix.Help.Commands
{
    class ClientMediaViewCommand : IClientMediaViewCommand
    {
        private readonly IContainerProvider _containerProvider;
        private ICustomLogger _customLogger;

        public ClientMediaViewCommand(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public bool CanExecute(object param)
        {
            // Always enabled, and CanExecuteChanged is never raised, so bound controls never
            // re-query it.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object vm)
        {
            // Resolved on every Execute and before the try block, so the catch below has a logger;
            // a failure to resolve it is not caught here.
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            try
            {
                IQuatetroRegistry registry = _containerProvider.Resolve<IQuatetroRegistry>();
                System.Diagnostics.Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = registry.ClientMediaLocation
                });;
            }
            catch(Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
            
        }
    }
}
