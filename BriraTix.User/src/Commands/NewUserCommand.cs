/*
 * Validates the new-user form's view model and adds a student in two clicks: the first asks for
 * confirmation, the second saves. Execute keeps the stage in the view model's clickCount. At stage
 * 0 it shows the confirmation text and Yes/No buttons. At stage 1 it writes the student through
 * the repository, adds a DbUser to the shared "UserList" and "ManageUserList" collections from the
 * container, and resets the form. A duplicate student number sends the stage back to 0. Exceptions
 * are logged and not rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;
using BriraTix.User.Model;

namespace BriraTix.User.Commands
{
    /// <summary>
    /// Command class to handle New User commands pertaining to
    /// to this module.
    /// </summary>
    public class NewUserCommand : INewUserCommand
    {
        #region Fields

        /// <summary>
        /// Every service is resolved once in the constructor and kept for the life of the command.
        /// </summary>
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;
        private readonly IStudentRepository _studentRepository;
        private readonly IFacilitatorRepository _facilitatorRepository;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IMessages _sisMsg;

        #endregion Fields

        #region Constructor

        public NewUserCommand(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _sisMsg = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _studentRepository = _containerProvider.Resolve<IStudentRepository>();
            _facilitatorRepository = _containerProvider.Resolve<IFacilitatorRepository>();
        }
        #endregion Constructor

        #region PrivateMethods
        // These are created because of code analysis rules for performance
        private string _newUserConfirmationMessage;
        /// <summary>
        /// Looks up the confirmation text on the first read and reuses it after that; if getMessage
        /// returns null, the lookup runs again on every read.
        /// </summary>
        private string NewUserConfiramtionMessage
        {
            get
            {
                return _newUserConfirmationMessage ?? (_newUserConfirmationMessage = _sisMsg.getMessage("IsThisCorrectQuestion"));
            }
        }

        #endregion PrivateMethods

        #region INewUserCommand Members
        //is command in state where it can execute
        public Boolean CanExecute(object param)
        {
            // Returns true for every parameter, so all input checks happen inside Execute.
            return true;
        }

        //notify any control of state change
        public event EventHandler CanExecuteChanged;

        #endregion INewUserCommand Members

        #region PublicMethods

        public void Execute(object vm)
        {
            try
            {
                // A parameter that is not an INewUserViewModel makes Execute return without any
                // message.
                var newU = vm as INewUserViewModel;
                var nUVM = _containerProvider.Resolve<INewUserViewModel>();
                if (newU == null)
                    return;
                // An ID of "0", after trimming, is rejected before the empty-field check. A null
                // field makes Trim throw, and the catch below only logs it.
                if (newU.NewUserID.Trim() == "0")
                {
                    WPFMessageBox.Show(_sisMsg.getMessage("IDCannotBeZeroWarning"), "Warning",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // A field that is empty or only whitespace fails this check. Such fields are
                // cleared to empty and the buttons go back to Close/Save. The return comes before
                // the clickCount increment, so the stage does not change.
                if ((string.IsNullOrEmpty(newU.NewUserID.Trim()) || string.IsNullOrEmpty(newU.NewFirstName.Trim()) || string.IsNullOrEmpty(newU.NewLastName.Trim())))
                {
                    newU.Msgs = string.Empty;
                    newU.IsFocused = true;
                    newU.CancelButton = _sisMsg.getMessage("Close");
                    newU.SaveButton = _sisMsg.getMessage("Save");
                    if (string.IsNullOrEmpty(newU.NewUserID.Trim()))
                        newU.NewUserID = string.Empty;
                    if (string.IsNullOrEmpty(newU.NewFirstName.Trim()))
                        newU.NewFirstName = string.Empty;
                    if (string.IsNullOrEmpty(newU.NewLastName.Trim()))
                        newU.NewLastName = string.Empty;
                    WPFMessageBox.Show(_sisMsg.getMessage("AllFieldsRequired"), "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    nUVM.IsFocused = true;
                    return;
                }
                // The trimmed values are used for both the duplicate check and storage.
                var studentNumber = newU.NewUserID.Trim();
                var lastName = newU.NewLastName.Trim();
                var firstName = newU.NewFirstName.Trim();
                var worksite = _sisConfig.getConfigValue("//webservices//location");
                var localStudentList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList");
                // The comparison ignores case under the current culture, so "ab12" matches an
                // existing "AB12".
                if (localStudentList.Where(p => p.StudentNumber.Equals(studentNumber, StringComparison.CurrentCultureIgnoreCase)).Any())
                {
                    newU.Msgs = String.Empty;
                    // Set to -1 so the increment at the end brings it back to 0, and the next
                    // click starts with the confirmation step again.
                    newU.clickCount = -1;
                    WPFMessageBox.Show(_sisMsg.getMessage("AddNewUserError2"), "Warning", MessageBoxButton.OK,
                                       MessageBoxImage.Exclamation);
                    nUVM.IsFocused = true;
                }
                else
                {
                    // Example: the first valid click finds 0, shows the confirmation and becomes
                    // 1. The second click finds 1, saves, sets -1 and becomes 0. Any other value
                    // only increments.
                    switch (newU.clickCount)
                    {
                        case (0):
                            // The font is created only so its Size (15) can be copied into the
                            // view model.
                            var InitialMsgFont = new System.Drawing.Font("Normal", 15);
                            newU.Msgs = NewUserConfiramtionMessage;
                            newU.ForegroundColor = Brushes.Green;
                            newU.FontText = InitialMsgFont.Size;
                            newU.CancelButton = _sisMsg.getMessage("No");
                            newU.SaveButton = _sisMsg.getMessage("Yes");
                            break;
                        case (1):
                            // The database write comes first. If it throws, the catch logs the
                            // error, the lists and form stay as they were, and clickCount stays at
                            // 1.
                            AddUserToDb(studentNumber, lastName, firstName, worksite);
                            newU.NewUserID = "";
                            newU.NewFirstName = "";
                            newU.NewLastName = "";
                            newU.IsFocused = true;
                            newU.Msgs = "";
                            newU.CancelButton = _sisMsg.getMessage("Close");
                            newU.SaveButton = _sisMsg.getMessage("Save");
                            // Each shared list gets its own DbUser instance with the same values.
                            var newRecord = new DbUser(_facilitatorRepository, _studentRepository)
                                                {
                                                    FirstName = firstName,
                                                    LastName = lastName,
                                                    StudentNumber = studentNumber,
                                                };
                            localStudentList.Add(newRecord);
                            var newLM = _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUserList");
                            newLM.Add(new DbUser(_facilitatorRepository, _studentRepository)
                                          {
                                              FirstName = firstName,
                                              LastName = lastName,
                                              StudentNumber = studentNumber,
                                          });
                            newU.clickCount = -1;
                            break;
                    }
                }
                // Runs on every path that reaches this point: the duplicate case and both switch
                // cases.
                newU.clickCount++;
            }
            catch (Exception exp)
            {
                // Errors are logged but never shown to the user, and the form keeps its current
                // state.
                _customLogger.LogException(exp);
            }
        }

        #endregion PublicMethods

        private void AddUserToDb(string studentNumber, string lastName, string firstName, string worksite)
        {
            // Builds the student from the trimmed form values and the worksite read from
            // configuration, with New set to 1.
            var newStudent = new Student { StudentNumber = studentNumber, LastName = lastName, FirstName = firstName, New = 1, Worksite = worksite };
            _studentRepository.AddStudent(newStudent);
        }
    }
}
