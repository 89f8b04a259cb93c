// Stand-in for IIS's own API (Microsoft.Web.Administration), which comes with IIS: no registry here serves it.
// Only the members that the installer calls. Each ServerManager holds a configuration in memory, as after
// aspnet_regiis: the pool "ASP.NET v4.0" (v4.0, integrated) and one site; CommitChanges writes nothing.
namespace Microsoft.Web.Administration
{
    using System;
    using System.Collections.Generic;

    public enum ManagedPipelineMode
    {
        Integrated
    }

    public class ServerManager : IDisposable
    {
        private readonly NamedCollection<ApplicationPool> applicationPools = new NamedCollection<ApplicationPool>();
        private readonly List<Site> sites = new List<Site> { new Site() };

        public ServerManager()
        {
            applicationPools.Items["ASP.NET v4.0"] = new ApplicationPool();
        }

        public NamedCollection<ApplicationPool> ApplicationPools { get { return applicationPools; } }

        public IList<Site> Sites { get { return sites; } }

        public void CommitChanges()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Elements by name; an unknown name gives null.</summary>
    public class NamedCollection<T> where T : class
    {
        internal readonly Dictionary<string, T> Items = new Dictionary<string, T>();

        public T this[string name]
        {
            get
            {
                T item;
                Items.TryGetValue(name, out item);
                return item;
            }
        }
    }

    public class ApplicationPool
    {
        public string ManagedRuntimeVersion { get; set; } = "v4.0";

        public ManagedPipelineMode ManagedPipelineMode { get; set; } = ManagedPipelineMode.Integrated;
    }

    public class Site
    {
        public ApplicationCollection Applications { get; } = new ApplicationCollection();
    }

    public class ApplicationCollection : NamedCollection<Application>
    {
        public Application Add(string path, string physicalPath)
        {
            var application = new Application();
            application.VirtualDirectories["/"].PhysicalPath = physicalPath;
            Items[path] = application;
            return application;
        }
    }

    public class Application
    {
        private readonly NamedCollection<VirtualDirectory> virtualDirectories = new NamedCollection<VirtualDirectory>();

        public Application()
        {
            virtualDirectories.Items["/"] = new VirtualDirectory();
        }

        public NamedCollection<VirtualDirectory> VirtualDirectories { get { return virtualDirectories; } }

        public string ApplicationPoolName { get; set; }
    }

    public class VirtualDirectory
    {
        public string PhysicalPath { get; set; }
    }
}
