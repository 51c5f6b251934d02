/*
 * Clears the user view's group filter: it empties the search box and then sets the selected group
 * to null.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.Commands
{
    public class RemoveGroupFilterCommand : IRemoveGroupFilterCommand
    {

        #region Fields
        private readonly ICustomLogger _customLogger;
        /// <summary>
        /// The view model is injected, not resolved, so the filter is cleared on this instance.
        /// </summary>
        private readonly IUserViewModel _userViewModel;

        #endregion Fields
        #region Constructors

        public RemoveGroupFilterCommand(IContainerProvider containerProvider, IUserViewModel userviewmodel)
        {
            _userViewModel = userviewmodel;
            _customLogger = containerProvider.Resolve<ICustomLogger>();
        }

        #endregion Constructors
        #region IRemoveGroupFilterCommand Members
        //is command in state where it can execute
        public Boolean CanExecute(object param)
        {
            return true;
        }

        //notify any control of state change
        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // Runs before GroupSelected is cleared. If it throws, the selection is kept and
                // the error is only logged.
                _userViewModel.ResetSearchBox();
                _userViewModel.GroupSelected = null;
            }
            catch (Exception exp)
            {
                _customLogger.LogException(exp);
            }
        }
        #endregion IRemoveGroupFilterCommand Members
    }
}
