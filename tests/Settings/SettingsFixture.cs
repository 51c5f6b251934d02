using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using BriraTix.Core.Interface;
using BriraTix.MessageFile.Module;
using BriraTix.SisConfig.Model;
using BriraTix.Tests.Data;
using BriraTix.Tests.Libs;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using System.Collections;
using System.Collections.Generic;

namespace BriraTix.Tests.Settings
{
    /// <summary>
    /// The player's container as the settings screens find it: the messages module, a logger, the
    /// configuration file in a temp folder, and stand-ins for the Shell's child window and control
    /// panel that record what is asked of them.
    /// </summary>
    internal sealed class SettingsFixture : IDisposable
    {
        public const string ConfigXml = @"<quatetro>
  <admin_password></admin_password>
  <password></password>
  <startup><locale>en-US</locale></startup>
  <settings><player_requires_facilitator_login>false</player_requires_facilitator_login></settings>
  <training_module><show_barcode>no</show_barcode><facilitator_required>no</facilitator_required></training_module>
  <webservices><lms_url>www.lms-portal.example</lms_url></webservices>
</quatetro>";

        private readonly TempFolder _folder = new();
        public TestLogger Logger { get; } = new();
        public UnityContainerExtension Container { get; } = new();
        public QuatetroConfig Config { get; private set; }
        public RecordingCommand ControlPanel { get; } = new();

        public SettingsFixture(string xml = ConfigXml)
        {
            Container.RegisterInstance(typeof(ICustomLogger), Logger);
            ContainerLocator.SetContainerExtension(() => Container);
            Config = Load(xml);
            Container.RegisterInstance(typeof(IQuatetroConfig), Config);
            new MessageFileModule().RegisterTypes(Container);
            Container.RegisterInstance(typeof(IRegionManager), new NoRegions());
            Container.RegisterInstance(typeof(IViewControlPanelCommand), ControlPanel);
        }

        /// <summary>
        /// QuatetroConfig as the configuration module builds it; its constructor's message box for a
        /// missing file cannot load here, so the instance gets what that constructor sets.
        /// </summary>
        private QuatetroConfig Load(string xml)
        {
            var config = (QuatetroConfig)RuntimeHelpers.GetUninitializedObject(typeof(QuatetroConfig));
            typeof(QuatetroConfig).GetField("_customLogger", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, Logger);
            config.xmlFileName = _folder.Write("quatetro_specific.xml", xml);
            config.doc = new XmlDocument();
            config.doc.Load(config.xmlFileName);
            return config;
        }

        /// <summary>The file read again from disk, as the next start of the player reads it.</summary>
        public QuatetroConfig Reloaded()
        {
            Config = Load(XDocument.Load(Config.xmlFileName).ToString());
            Container.RegisterInstance(typeof(IQuatetroConfig), Config);
            return Config;
        }

        public void Dispose() => _folder.Dispose();
    }

    internal sealed class RecordingCommand : IViewControlPanelCommand, IFacilitatorLoginSetupViewCommand, IDisplayPresentationOptionsCloseCommand
    {
        public int Executed { get; private set; }
        public bool KioskControlPanelAuthenticationComplete { get; set; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => Executed++;
    }

    /// <summary>A region manager with no regions, as before the child window is shown.</summary>
    internal sealed class NoRegions : IRegionManager, IRegionCollection
    {
        public IRegionCollection Regions => this;
        public IRegion this[string regionName] => throw new KeyNotFoundException(regionName);
        public void Add(IRegion region) { }
        public bool Remove(string regionName) => false;
        public bool ContainsRegionWithName(string regionName) => false;
        public void RequestNavigate(string regionName, Uri source) { }
        public IEnumerator<IRegion> GetEnumerator() => new List<IRegion>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
