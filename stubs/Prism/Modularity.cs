// Stand-in for Prism 5's modularity: a module catalog loaded from XAML, validated, and initialized in catalog order.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void Validate();
    }

    public class ModuleInfo
    {
        public ModuleInfo()
        {
            DependsOn = new Collection<string>();
        }

        public string ModuleName { get; set; }

        /// <summary>The assembly-qualified name of the module's type.</summary>
        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; set; }
    }

    [ContentProperty("Items")]
    public class ModuleCatalog : IModuleCatalog
    {
        public ModuleCatalog()
        {
            Items = new Collection<ModuleInfo>();
        }

        public Collection<ModuleInfo> Items { get; private set; }

        public IEnumerable<ModuleInfo> Modules
        {
            get { return Items; }
        }

        public static ModuleCatalog CreateFromXaml(Uri builderResourceUri)
        {
            var info = Application.GetResourceStream(builderResourceUri);
            if (info == null)
                throw new ArgumentException("No module catalog at " + builderResourceUri);
            using (var stream = info.Stream)
                return (ModuleCatalog)XamlReader.Load(stream);
        }

        /// <summary>
        /// Throws when a module name is used twice, or a module depends on one that is not listed before it.
        /// </summary>
        public void Validate()
        {
            var seen = new HashSet<string>();
            foreach (var module in Items)
            {
                // A dependency must be listed earlier here, whereas Prism sorts modules by their
                // dependencies, so that catalog order does not matter, and reports cycles and
                // unknown modules.
                var missing = module.DependsOn.FirstOrDefault(d => !seen.Contains(d));
                if (missing != null)
                    throw new ModularityException(string.Format("Module {0} depends on {1}, which does not come before it.", module.ModuleName, missing));
                if (!seen.Add(module.ModuleName))
                    throw new ModularityException("Duplicate module name " + module.ModuleName);
            }
        }
    }

    public class ModularityException : Exception
    {
        public ModularityException(string message)
            : base(message)
        {
        }
    }
}
