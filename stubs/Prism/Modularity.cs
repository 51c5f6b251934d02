// Stands in for the Prism library (not served here): Prism.Modularity, the modules the player loads
// and the catalog that lists them, read from the application's configuration file:
//   <configSections>
//     <section name="modules" type="Prism.Modularity.ModulesConfigurationSection, Prism" />
//   </configSections>
//   <modules>
//     <module moduleName="CourseModule" moduleType="BriraTix.Course.Module.CourseModule, BriraTix.Course" assemblyFile="BriraTix.Course.dll" />
//   </modules>
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }

    public interface IModuleInfo
    {
        string ModuleName { get; }

        /// <summary>Assembly-qualified type name of the IModule class.</summary>
        string ModuleType { get; }

        /// <summary>The assembly file, relative to the application's folder; may be empty.</summary>
        string Ref { get; }
    }

    public class ModuleInfo : IModuleInfo
    {
        public ModuleInfo(string moduleName, string moduleType, string assemblyFile = null)
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
            Ref = assemblyFile;
        }

        public string ModuleName { get; }

        public string ModuleType { get; }

        public string Ref { get; }

        /// <summary>Loads the module's type, from its assembly file where one is named.</summary>
        public Type LoadType()
        {
            if (string.IsNullOrEmpty(Ref))
            {
                return Type.GetType(ModuleType, true);
            }
            var assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, Ref));
            return assembly.GetType(ModuleType.Split(',')[0].Trim(), true);
        }
    }

    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }

        IModuleCatalog AddModule(IModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<IModuleInfo> _modules = new List<IModuleInfo>();

        public IEnumerable<IModuleInfo> Modules => _modules;

        public IModuleCatalog AddModule(IModuleInfo moduleInfo)
        {
            _modules.Add(moduleInfo);
            return this;
        }

        /// <summary>
        /// Builds each module through the container and, in catalog order, has it register its types
        /// and then initialize, so a module finds what the modules before it registered.
        /// </summary>
        public static void InitializeModules(IModuleCatalog catalog, IContainerExtension container)
        {
            foreach (var moduleInfo in catalog.Modules)
            {
                var type = moduleInfo is ModuleInfo info ? info.LoadType() : Type.GetType(moduleInfo.ModuleType, true);
                var module = (IModule)container.Resolve(type);
                module.RegisterTypes(container);
                module.OnInitialized(container);
            }
        }
    }

    public class ConfigurationModuleCatalog : ModuleCatalog
    {
        public void Load()
        {
            if (ConfigurationManager.GetSection("modules") is ModulesConfigurationSection section)
            {
                foreach (ModuleConfigurationElement element in section.Modules)
                {
                    AddModule(new ModuleInfo(element.ModuleName, element.ModuleType, element.AssemblyFile));
                }
            }
        }
    }

    public class ModulesConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ModuleConfigurationElementCollection Modules => (ModuleConfigurationElementCollection)base[""];
    }

    [ConfigurationCollection(typeof(ModuleConfigurationElement), AddItemName = "module", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ModuleConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override string ElementName => "module";

        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

        protected override ConfigurationElement CreateNewElement() => new ModuleConfigurationElement();

        protected override object GetElementKey(ConfigurationElement element) => ((ModuleConfigurationElement)element).ModuleName;
    }

    public class ModuleConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("moduleName", IsRequired = true, IsKey = true)]
        public string ModuleName => (string)this["moduleName"];

        [ConfigurationProperty("moduleType", IsRequired = true)]
        public string ModuleType => (string)this["moduleType"];

        [ConfigurationProperty("assemblyFile", IsRequired = false)]
        public string AssemblyFile => (string)this["assemblyFile"];
    }
}
