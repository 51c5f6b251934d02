using System;
using System.Diagnostics;

using BriraTix.Core;
using BriraTix.Core.Interface;

using Prism.Commands;
using Prism.Mvvm;

namespace BriraTix.Feedback.Command
{
    /// <summary>
    /// A Command that opens the product feedback page in the default web browser.
    /// </summary>
    public class FeedbackLinkCommand : IFeedbackLinkCommand
    {
        private const string FeedbackUrl = "https://feedback-portal.example/ideas/new";

        private readonly ICustomLogger _customLogger;     
        public event EventHandler? CanExecuteChanged;
        
        /// <summary>
        /// The logger is not checked for null here. The Log and LogException calls use ?., so a
        /// null logger skips logging instead of throwing.
        /// </summary>
        public FeedbackLinkCommand(ICustomLogger customLogger)
        {
            _customLogger = customLogger; 
        }
        
        public bool CanExecute(object parameter)
        {
            return true; //Always available, no authorization restrictions applied.
        }
        
        public void Execute(object parameter)
        {
            // On .NET 8 UseShellExecute defaults to false, and the URL would then be started as a
            // program path and fail. Any failure to open it is only logged, and the user gets no
            // message.
            try
             {
                //Open the feedback page in the default web browser (UseShellExecute = true)
                Process.Start(new ProcessStartInfo
                {
                    FileName = FeedbackUrl,
                    UseShellExecute = true
                });
                
                //Log      
                _customLogger?.Log("FeedbackLinkCommand - Product Feedback link opened successfully", Category.Info, Priority.Medium);            
            }
            catch (Exception ex)
            {               
                _customLogger?.LogException(ex);
            }
        }
    }
}
