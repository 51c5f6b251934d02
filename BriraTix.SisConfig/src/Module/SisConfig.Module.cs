/*
 * Builds the settings object for the XML file in the registry's data folder and registers it as
 * one shared instance. Once the container is ready, it applies the locale settings and stores the
 * database connection string on that instance. Any failure there is logged and reported, and the
 * application is then shut down.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.SisConfig.Model;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace BriraTix.SisConfig.Module;

[ViewSortHint("01")]
[Prism.Modularity.Module(ModuleName = "SisConfigModule")]
public class SisConfigModule : IModule
{
    #region IModule Members

    /// <summary>
    /// Registers the configuration instance with the container.
    /// </summary>
    /// <param name="containerRegistry">The container registry.</param>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // With a data location of C:\Data this gives C:\Data\quatetro_specific.xml.
        var connStr = ContainerLocator.Container.Resolve<IQuatetroRegistry>().DataLocation + @"\" + @"quatetro_specific.xml";
        var quatetroConfig = new QuatetroConfig(connStr, ContainerLocator.Current.Resolve<ICustomLogger>());
        containerRegistry.RegisterInstance<IQuatetroConfig>(quatetroConfig);
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        try
        {
            // Get the current config 
            var quatetroConfig = containerProvider.Resolve<IQuatetroConfig>();
     
            // Lowercasing lets "Yes" or "YES" match too; in this mode the default locale is copied
            // into the startup locale and saved to the file.
            if (quatetroConfig.getConfigValue("//training_module//selfservice_mode").ToLower().Equals("yes"))
            {
                quatetroConfig.StartupLocale = quatetroConfig.getConfigValue("//startup//gbt_default_locale");
            }
            var locale = quatetroConfig.getConfigValue("//startup//locale");

            // For en-US the thread keeps its current UI culture.
            if (locale != "en-US")
            {
                // An unknown locale name makes CultureInfo throw, which ends in the catch below
                // with the database message.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(locale);
            }

            quatetroConfig.DBConnectionString_OS = new DynamicDatabaseConnection().ConnectionString;
        }
        catch (Exception ex)
        {
            containerProvider.Resolve<ICustomLogger>().LogException(ex);
            var res = MessageBox.Show(
                string.Format(
                    "Player will need to close. Problem connecting to the database. Possibly the .NET machine.config is not setup correctly."),
                "Fatal Error", MessageBoxButton.OK, MessageBoxImage.Error);

            if (res == MessageBoxResult.OK)
            {
                Application.Current.Shutdown();
            }
        }
    }
    #endregion
}
