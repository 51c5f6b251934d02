using System.Windows;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Core.Infrastructure;

/// <summary>
/// Static class to replace System.Windows.MessageBox.
/// </summary>
public static class WPFMessageBox
{
    /// <summary>
    /// reference to the DI resolver, system must call SetContainerProviderInstance before calling MessageBoxShow
    /// </summary>
    public static IContainerProvider _containerProvider;

    /// <summary>
    /// Set only by SetContainerProviderInstance. Every Show overload dereferences it, so calling
    /// Show before setup throws NullReferenceException.
    /// </summary>
    public static IWPFMessageBoxShowCore MessageBoxShowcore;

    /// <summary>
    /// Call this once at startup, before any Show or caption lookup. Calling it again replaces both
    /// the provider and the resolved show-core.
    /// </summary>
    public static void SetContainerProviderInstance(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        // This is resolved once here, not on each call. A later registration of
        // IWPFMessageBoxShowCore is only seen after calling this method again.
        MessageBoxShowcore = containerProvider.Resolve<IWPFMessageBoxShowCore>();
    }

    // signatures copied from original class

    public static MessageBoxResult Show(string messageBoxText)
    {
        // The overloads without a caption pass an empty caption straight through and skip the
        // language lookup.
        return MessageBoxShowcore.ShowCore(_containerProvider, null, messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
    }

    public static MessageBoxResult Show(string messageBoxText, string caption)
    {
        // Captions "Question", "Warning", "Error" and "Information", in any letter case, are
        // replaced by localized text. Any other caption is shown as given.
        return MessageBoxShowcore.ShowCore(_containerProvider, null, messageBoxText, GetCorrespondingCaptionByLanguage(caption), MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
    }

    /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    public static MessageBoxResult Show(Window owner, string messageBoxText)
    {
        return MessageBoxShowcore.ShowCore(_containerProvider, owner, messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
    }

    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons to display.</param>
    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
    {
        return MessageBoxShowcore.ShowCore(_containerProvider, null, messageBoxText, GetCorrespondingCaptionByLanguage(caption), button, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
    }

    /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
    {
        return MessageBoxShowcore.ShowCore(_containerProvider, owner, messageBoxText, GetCorrespondingCaptionByLanguage(caption), MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
    }

    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons to display.</param>
    /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display.</param>
    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
    {
        return MessageBoxShowcore.ShowCore(_containerProvider, null, messageBoxText, GetCorrespondingCaptionByLanguage(caption), button, icon, MessageBoxResult.None, MessageBoxOptions.None);
    }

    /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons to display.</param>
    public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button)
    {
        return MessageBoxShowcore.ShowCore(_containerProvider, owner, messageBoxText, GetCorrespondingCaptionByLanguage(caption), button, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
    }

    /// <param name="defaultResult">A System.Windows.MessageBoxResult value that specifies the default result of the
    /// messagebox.</param>
    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons to display.</param>
    /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display.</param>
    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
    {
        // Overloads without defaultResult pass MessageBoxResult.None.
        return MessageBoxShowcore.ShowCore(_containerProvider, null, messageBoxText, GetCorrespondingCaptionByLanguage(caption), button, icon, defaultResult, MessageBoxOptions.None);
    }

    /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons to display.</param>
    /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display.</param>
    public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
    {
        return MessageBoxShowcore.ShowCore(_containerProvider, owner, messageBoxText, GetCorrespondingCaptionByLanguage(caption), button, icon, MessageBoxResult.None, MessageBoxOptions.None);
    }

    /// <param name="options">A System.Windows.MessageBoxOption value object that specifies the
    /// options for displaying the message box.</param>
    /// <param name="defaultResult">A System.Windows.MessageBoxResult value that specifies the default result of the
    /// messagebox.</param>
    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons to display.</param>
    /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display.</param>
    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
    {
        // Only the two overloads that take options forward them. All others pass
        // MessageBoxOptions.None.
        return MessageBoxShowcore.ShowCore(_containerProvider, null, messageBoxText, GetCorrespondingCaptionByLanguage(caption), button, icon, defaultResult, options);
    }

    /// <param name="defaultResult">A System.Windows.MessageBoxResult value that specifies the default result of the
    /// messagebox.</param>
    /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons to display.</param>
    /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display.</param>
    public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
    {
        return MessageBoxShowcore.ShowCore(_containerProvider, owner, messageBoxText, GetCorrespondingCaptionByLanguage(caption), button, icon, defaultResult, MessageBoxOptions.None);
    }

    /// <param name="defaultResult">A System.Windows.MessageBoxResult value that specifies the default result of the
    /// messagebox.</param>
    /// <param name="options">A System.Windows.MessageBoxOption value object that specifies the
    /// options for displaying the message box.</param>
    /// <param name="owner">A System.Windows.Window that represents the owner window of the message box.</param>
    /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
    /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
    /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons to display.</param>
    /// <param name="icon">A System.Windows.MessageBoxImage value that specifies the icon to display.</param>
    public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
    {
        return MessageBoxShowcore.ShowCore(_containerProvider, owner, messageBoxText, GetCorrespondingCaptionByLanguage(caption), button, icon, defaultResult, options);
    }

    // this method pulls the captions out of the language if a Resources key is used
    // otherwise it passes through the value unchanged
    public static string GetCorrespondingCaptionByLanguage(string caption)
    {
        // resolves the IMessages from the container
        var messages = _containerProvider.Resolve<IMessages>();
        
        // The caption must not be null, because ToLower on null throws NullReferenceException.
        // IMessages is resolved on every call rather than cached, so the container's current
        // instance is always used.
        switch (caption.ToLower())
        {
            // The lookup key is always the capitalized form, so "QUESTION" and "question" both
            // become getMessage("Question").
            case "question":
                return messages.getMessage("Question");
            case "warning":
                return messages.getMessage("Warning");
            case "error":
                return messages.getMessage("Error");
            case "information":
                return messages.getMessage("Information");
        }
        // Unmatched captions, including text that is already localized, are returned unchanged.
        return caption;
    }
}
