using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using BriraTix.Connection;
using BriraTix.Core.Interface;
using BriraTix.MessageFile.Module;
using BriraTix.SisConfig.Model;
using BriraTix.Tests.Data;
using BriraTix.Tests.Libs;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace BriraTix.Tests.Remotes
{
    /// <summary>
    /// The container as the player fills it for the remote parts: the config file, the messages and
    /// the logger, and the base station link and the remote code file as ConnectionModule registers
    /// them (its status view, a WPF control, cannot be registered here).
    /// </summary>
    internal sealed class RemotesContainer : IDisposable
    {
        public const string Config = @"<quatetro>
  <settings><clicker_activate_timeout>2</clicker_activate_timeout></settings>
  <training_module><selfservice_mode>no</selfservice_mode><clicker_type>14</clicker_type><clicker_rfchannel>26</clicker_rfchannel></training_module>
</quatetro>";

        public TempFolder Folder { get; } = new();
        public TestLogger Logger { get; } = new();
        public UnityContainerExtension Container { get; } = new();

        public RemotesContainer()
        {
            Container.RegisterInstance(typeof(ICustomLogger), Logger);
            // QuatetroConfig as SisConfigModule builds it, less its constructor's WPF message box
            // for a missing file: the instance gets what that constructor sets.
            var config = (QuatetroConfig)RuntimeHelpers.GetUninitializedObject(typeof(QuatetroConfig));
            typeof(QuatetroConfig).GetField("_customLogger", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, Logger);
            config.xmlFileName = Folder.Write("quatetro_specific.xml", Config);
            config.doc = new XmlDocument();
            config.doc.Load(config.xmlFileName);
            Container.RegisterInstance(typeof(IQuatetroConfig), config);
            new MessageFileModule().RegisterTypes(Container);
            Container.RegisterSingleton<ISerialClass, SerialClass_BS14>();
            Container.RegisterSingleton<ICodesFile, CodesFile_14>();
        }

        public T Resolve<T>() => Container.Resolve<T>();

        /// <summary>Waits up to 3 s for what the device or the link does on its own threads.</summary>
        public static void Until(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(3);
            while (!condition() && DateTime.UtcNow < end)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        public void Dispose() => Folder.Dispose();
    }
}
