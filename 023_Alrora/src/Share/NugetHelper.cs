/*
 * Wraps a NuGet PackageManager for one configured repository. The constructor builds the source
 * repository from the repository Uri and a manager that installs into a Packages folder under the
 * resolver's root directory. Listing reads either the source or the local repository depending on
 * IsLocal, while install, uninstall and update pass straight through to the manager.
 */
using NuGet;
using System;
using System.Collections.Generic;
using System.Linq;
using Alrora.Core;
using Alrora.Share.Entity;
using System.IO;

namespace Alrora.Share {
    public class NuGetHelper
    {
        private readonly IPackageRepository _repo;
        private readonly PackageManager _manager;

        public static string LocalRepoPath;
        private readonly NugetRepository _repository;

        public NuGetHelper(NugetRepository repository)
        {
            _repository = repository;
            _repo = PackageRepositoryFactory.Default.CreateRepository(repository.Uri);
            // LocalRepoPath is static, so each construction overwrites the value that all
            // instances share.
            LocalRepoPath = Path.Combine(AssemblyResolver.RootDirectory, "Packages\\");
            _manager = new PackageManager(_repo, LocalRepoPath);
        }

        public List<IPackage> ListAllPackages()
        {
            if (!_repository.IsLocal)
            {
                // ToList enumerates every package in the feed at once.
                return _manager.SourceRepository.GetPackages().ToList();
            }
            else
            {
                return _manager.LocalRepository.GetPackages().ToList();
            }
        }

        public void InstallPackage(IPackage package)
        {
            _manager.InstallPackage(package, true, true);
        }

        public void UnInstallPackage(IPackage package)
        {
            _manager.UninstallPackage(package, true);
        }

        public void UpdatePackage(IPackage package)
        {
            _manager.UpdatePackage(package, true, true);
        }
    }
}
