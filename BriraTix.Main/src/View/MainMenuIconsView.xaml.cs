/*
 * Code-behind for a menu control: the constructor shows the sign-out button when a config value
 * parses as true, and a shared click handler logs each clicked button's bound command, or logs an
 * exception when none is bound.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Main.View;

/// <summary>
    /// Interaction logic for MainMenuIconsView.xaml
    /// </summary>
public partial class MainMenuIconsView : UserControl
{
    public MainMenuIconsView()
    {
        InitializeComponent();

        // The button stays at its XAML visibility when the setting is missing, not a valid
        // boolean, or false.
        if (bool.TryParse(ContainerLocator.Current.Resolve<IQuatetroConfig>().getConfigValue("//settings//player_requires_facilitator_login"), out bool required) && required)
        {
            this.SignOutButton.Visibility = Visibility.Visible;
        }
    }

    private void Button_OnClick(object sender, RoutedEventArgs e)
    {
        // If the sender is not a Button, this is null and the Name access below throws into the
        // catch.
        var button = sender as Button;
        var viewName = this.GetType().Name;
        var logger = ContainerLocator.Container.Resolve<ICustomLogger>();

        try
        {
            // A missing Command makes the chain null, which counts as a binding error.
            if (string.IsNullOrEmpty(button?.Command?.ToString()))
            {
                var exception = new Exception($"{viewName} - {button!.Name} - Button Binding Error");
                logger.LogException(exception);
            }
            else
            {
                logger.Log($"{viewName} - {button!.Name} - {button.Command}", Category.Debug, Priority.High);
            }
        }
        catch (Exception ex)
        {
            var exception = new Exception($"{viewName} - Button Binding Error - Exception Caught", ex.InnerException);
            logger.LogException(exception);
        }
    }
}
