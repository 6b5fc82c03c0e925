using System.Linq;
using Alrora.Core;
using Alrora.License;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// The packages of one kind (channels, devices, viewers, snippets) of a NuGet repository;
    /// RefreshPackages re-reads them from the repository, hiding old versions unless the
    /// repository shows all versions.
    /// </summary>
    public class NugetRepositoryCategory : NotifyBase
    {
        private readonly NugetRepository m_Repository;
        private SafeObservable<RepoPackage> m_Packages;

        public NugetRepositoryCategory(NugetRepository repository, RepoPackageTypes packageType, LicenseInfo licenseInfo)
        {
            m_Repository = repository;
            PackageType = packageType;
            LicenseInfo = licenseInfo;
        }

        public RepoPackageTypes PackageType { get; private set; }

        public LicenseInfo LicenseInfo { get; private set; }

        public string Name
        {
            get { return PackageType.ToString(); }
        }

        public SafeObservable<RepoPackage> Packages
        {
            get { return m_Packages ?? (m_Packages = new SafeObservable<RepoPackage>(m_Repository.Dispatcher)); }
        }

        public void RefreshPackages()
        {
            var packages = m_Repository.Packages
                .Where(p => p.PackageType == PackageType && (m_Repository.ShowAllVersions || !p.IsOldVersion))
                .ToList();
            Packages.Clear();
            foreach (var package in packages)
                Packages.Add(package);
            RaisePropertyChanged("Packages");
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
