/*
 * Backs the feedback admin settings screen with localized labels, option lists, four checkbox
 * states and an auto-close interval. The constructor keeps the container provider and resolves
 * only the message source. The configuration source and the commands are resolved lazily inside
 * getters. Each checkbox and the interval take their first value from a configuration path under
 * training_module and keep it, so later changes arrive only through the setters, which raise
 * change notifications. The option-list getters fill lists this view model owns through the model
 * Bind methods and return those same list objects.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Feedback.Model;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Ioc;

namespace BriraTix.Feedback.ViewModel
{
    public class FeedbackAdminUpdateViewModel : ObservableObject, IFeedbackAdminUpdateViewModel 
    {
        #region Variable Declarations
        /// <summary>
        /// Message source used by every label getter; it is assigned once, in the constructor.
        /// </summary>
        private readonly IMessages MsgFile;
        /// <summary>
        /// Command fields start null and are filled by the matching getter at the end of the class.
        /// </summary>
        IClickCheckBoxFromOtherControlCommand _clickCheckBoxFromOtherControlCommand;
        IFeedbackAdminUpdateCloseCommand _feedbackAdminUpdateCloseCommand;
        IFeedbackAdminUpdateSaveCommand _feedbackAdminUpdateSaveCommand;
        IFeedbackAdminUpdateViewCommand _feedbackAdminUpdateViewCommand;
        IFeedbackAdminUpdateViewControlPanelCommand _feedbackAdminUpdateViewControlPanelCommand;
        IViewControlPanelCommand _viewControlPanelCommand;
        /// <summary>
        /// Every lazy getter below resolves through this provider, so it is needed for the whole
        /// life of the view model, not only during construction.
        /// </summary>
        private readonly Prism.Ioc.IContainerProvider _containerProvider;
        /// <summary>
        /// Label caches: each stays null until its property is first read.
        /// </summary>
        private string _feedbackAdminTitle;
        private string _feedbackAdminlblSubTitle;
        private string _feedbackAdminlblCoursewareResults;
        private string _feedbackAdminlblTestResults;
        private string _feedbackAdminlblEvaluationResults;
        private string _feedbackAdminlblAutoCloseInterval;
        private string _feedbackAdminlblAutoCloseResults;
        private string _feedbackAdminbtnShowAll;
        private string _feedbackAdminbtnSubmit;
        private string _feedbackAdminbtnCancel;
        private string _feedbackAdminCourceWareResultsInfo;
        private string _feedbackAdminTestResultsInfo;
        private string _feedbackAdminEvaluationResultsInfo;
        private string _feedbackAdminAutoCloseIntervalInfo;
        private string _feedbackAdminAutoCloseResultsInfo;
        /// <summary>
        /// Starts as an empty string rather than null; only the Message setter changes it.
        /// </summary>
        private string _message = string.Empty;
        /// <summary>
        /// Fixed choices for the auto-close interval: the values are the strings "1" to "15", each
        /// with a two-digit display text, so value "7" is shown as "07". The list is built once per
        /// instance and has no setter.
        /// </summary>
        public List<IFeedbackAdminAutoCloseIntervalValues> FeedbackAdminCmbAutoCloseIntervalValues { get; } = new()
    {
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "1", FeedbackAdminAutoCloseIntervalText = "01"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "2", FeedbackAdminAutoCloseIntervalText = "02"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "3", FeedbackAdminAutoCloseIntervalText = "03"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "4", FeedbackAdminAutoCloseIntervalText = "04"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "5", FeedbackAdminAutoCloseIntervalText = "05"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "6", FeedbackAdminAutoCloseIntervalText = "06"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "7", FeedbackAdminAutoCloseIntervalText = "07"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "8", FeedbackAdminAutoCloseIntervalText = "08"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "9", FeedbackAdminAutoCloseIntervalText = "09"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "10", FeedbackAdminAutoCloseIntervalText = "10"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "11", FeedbackAdminAutoCloseIntervalText = "11"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "12", FeedbackAdminAutoCloseIntervalText = "12"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "13", FeedbackAdminAutoCloseIntervalText = "13"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "14", FeedbackAdminAutoCloseIntervalText = "14"},
        new FeedbackAdminAutoCloseIntervalValues{FeedbackAdminAutoCloseIntervalValue = "15", FeedbackAdminAutoCloseIntervalText = "15"}
    };

        /// <summary>
        /// Each option list is paired with one model object whose Bind method fills it. The model
        /// object serves only as the receiver of that call.
        /// </summary>
        private readonly List<IFeedbackAdminCourceWareResultValues> _courseWareResultsValues = new();
        private readonly FeedbackAdminCourceWareResultValues objcourseWareResultsValues = new();

        private readonly List<IFeedbackAdminEvaluationResultValues> _feedbackAdminEvaluationResults = new();
        private readonly FeedbackAdminEvaluationResultValues objFeedbackAdminEvaluationResults = new();

        private readonly List<IFeedbackAdminAutoCloseResultValues> _feedbackAutoCloseResult = new();
        private readonly FeedbackAdminAutoCloseResultValues objFeedbackAutoCloseResultValues = new();

        private readonly List<IFeedbackAdminTestResultValues> _testResultsValues = new();
        private readonly FeedbackAdminTestResultValues objtestResultsValues = new();
        #endregion 

        /// <summary>
        /// IMessages is the only dependency resolved eagerly; everything else is resolved on first
        /// use of the matching getter.
        /// </summary>
        public FeedbackAdminUpdateViewModel(Prism.Ioc.IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            MsgFile = _containerProvider.Resolve<IMessages>();
        }

        #region Public Properties
        /// <summary>
        /// Each label is fetched from the message source on first read and then cached. A null
        /// result is not cached, so the lookup repeats on the next read. These getters raise no
        /// change notification.
        /// </summary>
        public string FeedbackAdminTitle => _feedbackAdminTitle ??= MsgFile.getMessage("AudienceResponseResults");
        public string FeedbackAdminlblSubTitle => _feedbackAdminlblSubTitle ??= MsgFile.getMessage("DisplaySettingsFeedback");
        public string FeedbackAdminlblCoursewareResults => _feedbackAdminlblCoursewareResults ??= MsgFile.getMessage("EnableCoursewareResults");
        public string FeedbackAdminlblTestResults => _feedbackAdminlblTestResults ??= MsgFile.getMessage("EnableTestResults");
        public string FeedbackAdminlblEvaluationResults => _feedbackAdminlblEvaluationResults ??= MsgFile.getMessage("EnableEvaluationResults");
        public string FeedbackAdminlblAutoCloseInterval => _feedbackAdminlblAutoCloseInterval ??= MsgFile.getMessage("AutoCloseInterval");
        public string FeedbackAdminlblAutoCloseResults => _feedbackAdminlblAutoCloseResults ??= MsgFile.getMessage("EnableAutoCloseResults");
        public string FeedbackAdminbtnShowAll => _feedbackAdminbtnShowAll ??= MsgFile.getMessage("ShowAll");
        public string FeedbackAdminbtnSubmit => _feedbackAdminbtnSubmit ??= MsgFile.getMessage("OK");
        public string FeedbackAdminbtnCancel => _feedbackAdminbtnCancel ??= MsgFile.getMessage("Cancel");
        public string FeedbackAdminCourceWareResultsInfo => _feedbackAdminCourceWareResultsInfo ??= MsgFile.getMessage("CoursewareResultsInfo"); 
        public string FeedbackAdminTestResultsInfo => _feedbackAdminTestResultsInfo ??= MsgFile.getMessage("TestResultsInfo");
        public string FeedbackAdminEvaluationResultsInfo => _feedbackAdminEvaluationResultsInfo ??= MsgFile.getMessage("EvaluationResultsInfo");
        public string FeedbackAdminAutoCloseIntervalInfo => _feedbackAdminAutoCloseIntervalInfo ??= MsgFile.getMessage("AutoCloseIntervalInfo");
        public string FeedbackAdminAutoCloseResultsInfo => _feedbackAdminAutoCloseResultsInfo ??= MsgFile.getMessage("AutoCloseResultsInfo");
        /// <summary>
        /// The only text property with a setter; every assignment raises a change notification
        /// under its own name, even when the value is unchanged.
        /// </summary>
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }
        #endregion 
        /// <summary>
        /// Calls the model Bind method on the stored list on every read, then returns that same
        /// list instance rather than a copy.
        /// </summary>
        public List<IFeedbackAdminCourceWareResultValues> FeedbackAdminCourseWareResultsValues
        {
            get
            {
                objcourseWareResultsValues.BindCourceWareResultValues(_containerProvider, _courseWareResultsValues);
                return _courseWareResultsValues;
            }
        }

        public List<IFeedbackAdminEvaluationResultValues> FeedbackEvaluationResultValues
        {
            get
            {
                objFeedbackAdminEvaluationResults.BindAutoEvaluationResultsValues(_containerProvider, _feedbackAdminEvaluationResults);
                return _feedbackAdminEvaluationResults;
            }
        }

        /// <summary>
        /// Filled by the auto-close model in this module, whose entries carry "yes" or "no" as
        /// their values and "On" or "Off" as their texts.
        /// </summary>
        public List<IFeedbackAdminAutoCloseResultValues> FeedbackAutoCloseResultValues
        {
            get
            {
                objFeedbackAutoCloseResultValues.BindAutoCloseResultValues(_containerProvider, _feedbackAutoCloseResult);
                return _feedbackAutoCloseResult;
            }
        }

        public List<IFeedbackAdminTestResultValues> FeedbackAdminTestResultValues
        {
            get
            {
                objtestResultsValues.BindTestResultValues(_containerProvider, _testResultsValues);
                return _testResultsValues;
            }
        }

        /// <summary>
        /// Null means not yet decided. The first read replaces it with a value derived from
        /// configuration, and from then on only the setter changes it.
        /// </summary>
        private bool? _iscourceWareResultChecked;
        public bool IsCourceWareResultChecked
        {
            get
            {
                // The configuration is resolved and read on every get, because the config check
                // comes first in the condition; the null test only decides whether a result gets
                // stored. Config "yes" with the field null gives true. Config "no" with the field
                // null gives false. A field already holding false stays false whatever the config
                // says.
                if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//show_bi_results").Equals("yes") && _iscourceWareResultChecked is null)
                {
                    _iscourceWareResultChecked = true;
                }
                else if (_iscourceWareResultChecked is null)
                {
                    _iscourceWareResultChecked = false;
                }
                // The field is never null at this point, so the conversion only unwraps the stored
                // true or false.
                return Convert.ToBoolean(_iscourceWareResultChecked);
            }
            set
            {
                _iscourceWareResultChecked = value;
                RaisePropertyChanged(nameof(IsCourceWareResultChecked));
            }
        }

        private bool? _istestResultChecked;
        public bool IsTestResultChecked
        {
            get
            {
                // Same first-read rule as the courseware flag, but driven by the show_test_results
                // path.
                if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//show_test_results").Equals("yes") && _istestResultChecked is null)
                {
                    _istestResultChecked = true;
                }
                else if (_istestResultChecked is null)
                {
                    _istestResultChecked = false;
                }
                return Convert.ToBoolean(_istestResultChecked);
            }
            set
            {
                _istestResultChecked = value;
                RaisePropertyChanged(nameof(IsTestResultChecked));
            }
        }

        private bool? _isevaluationResultChecked;
        public bool IsEvaluationResultChecked
        {
            get
            {
                // Same first-read rule, driven by the show_eval_results path.
                if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//show_eval_results").Equals("yes") && _isevaluationResultChecked is null)
                {
                    _isevaluationResultChecked = true;
                }
                else if (_isevaluationResultChecked is null)
                {
                    _isevaluationResultChecked = false;
                }
                return Convert.ToBoolean(_isevaluationResultChecked);
            }
            set
            {
                _isevaluationResultChecked = value;
                RaisePropertyChanged(nameof(IsEvaluationResultChecked));
            }
        }
        /// <summary>
        /// Unlike the checkboxes, this caches whatever string the results_timer path returns with
        /// no conversion; a null result is not kept, so the next read asks the configuration again.
        /// </summary>
        private string _autoCloseIntervalSeletedValue;
        public string AutoCloseIntervalSeletedValue
        {
            get
            {
                IQuatetroConfig QuatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
                // To correspond to an entry of the interval list, the stored string must equal one
                // of its value strings exactly, so "5" corresponds and "05" does not.
                return _autoCloseIntervalSeletedValue ??= QuatetroConfig.getConfigValue("//training_module//results_timer");
            }
            set
            {
                _autoCloseIntervalSeletedValue = value;
                RaisePropertyChanged(nameof(AutoCloseIntervalSeletedValue));
            }
        }

        private bool? _isautoCloseResultChecked;
        public bool IsAutoCloseResultChecked
        {
            get
            {
                // Same first-read rule, driven by the results_timer_autoclose path. Once true or
                // false is stored, later configuration changes no longer affect this instance.
                if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//results_timer_autoclose").Equals("yes") && _isautoCloseResultChecked is null)
                {
                    _isautoCloseResultChecked = true;
                }
                else if (_isautoCloseResultChecked is null)
                {
                    _isautoCloseResultChecked = false;
                }
                return Convert.ToBoolean(_isautoCloseResultChecked);
            }
            set
            {
                _isautoCloseResultChecked = value;
                RaisePropertyChanged(nameof(IsAutoCloseResultChecked));
            }
        }

        /// <summary>
        /// Each command is resolved once per view model instance and kept, so this screen always
        /// works with the same command object. The commands this module registers with Register
        /// yield a new object per resolve, so each view model instance gets its own.
        /// </summary>
        public ICommand ClickCheckBoxFromOtherControlCommand => _clickCheckBoxFromOtherControlCommand ??= _containerProvider.Resolve<IClickCheckBoxFromOtherControlCommand>();
        public ICommand FeedbackAdminUpdateViewControlPanelCommand =>  _feedbackAdminUpdateViewControlPanelCommand ??= _containerProvider.Resolve<IFeedbackAdminUpdateViewControlPanelCommand>();
        public ICommand FeedbackAdminUpdateViewCommand => _feedbackAdminUpdateViewCommand ??= _containerProvider.Resolve<IFeedbackAdminUpdateViewCommand>();
        public ICommand ViewControlPanelCommand => _viewControlPanelCommand ??= _containerProvider.Resolve<IViewControlPanelCommand>();
        public ICommand FeedbackUpdateSaveCommand => _feedbackAdminUpdateSaveCommand ??= _containerProvider.Resolve<IFeedbackAdminUpdateSaveCommand>();
        public ICommand FeedbackUpdateCloseCommand => _feedbackAdminUpdateCloseCommand ??= _containerProvider.Resolve<IFeedbackAdminUpdateCloseCommand>();
    }
}
