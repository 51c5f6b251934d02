using System.Windows;

namespace Alchemy.InstallShield.ContentInstaller;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
