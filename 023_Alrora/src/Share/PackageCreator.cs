namespace Alrora.Share
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using NuGet;

    /// <summary>
    /// Creates a NuGet package of exported devices or channels: the user checks the package
    /// details in a dialog, then the package is written to the destination folder. Returns the
    /// details used, or null when the user cancels.
    /// </summary>
    public static class PackageCreator
    {
        public static BindableNugetPackage ShowCreatePackageDialog(string authors, string copyright, string description, List<string> files, string id,
            string owners, string projectUrl, string releaseNotes, string summary, string tags, string title, string version, string packageDestination, string username)
        {
            var package = new BindableNugetPackage
            {
                Authors = authors,
                Copyright = copyright,
                Description = description,
                Id = id,
                Owners = owners,
                ProjectUrl = projectUrl,
                ReleaseNotes = releaseNotes,
                Summary = summary,
                Tags = tags,
                Title = title,
                Version = version,
                PackageDestination = packageDestination,
                Username = username
            };
            files.ForEach(package.Files.Add);

            var dialog = new PackageCreatorDialog { DataContext = package, Owner = Application.Current.MainWindow };
            if (dialog.ShowDialog() != true)
                return null;

            Build(package);
            return package;
        }

        private static void Build(BindableNugetPackage package)
        {
            var builder = new PackageBuilder
            {
                Id = package.Id,
                Version = new SemanticVersion(package.Version),
                Title = package.Title,
                Description = string.IsNullOrWhiteSpace(package.Description) ? package.Id : package.Description,
                Summary = package.Summary,
                ReleaseNotes = package.ReleaseNotes,
                Copyright = package.Copyright,
                Tags = { package.Tags }
            };
            builder.Authors.Add(string.IsNullOrWhiteSpace(package.Authors) ? Environment.UserName : package.Authors);
            if (!string.IsNullOrWhiteSpace(package.Owners))
                builder.Owners.Add(package.Owners);
            if (!string.IsNullOrWhiteSpace(package.ProjectUrl))
                builder.ProjectUrl = new Uri(package.ProjectUrl);
            foreach (var file in package.Files)
                builder.Files.Add(new PhysicalPackageFile { SourcePath = file, TargetPath = Path.Combine("lib", Path.GetFileName(file)) });

            Directory.CreateDirectory(package.PackageDestination);
            using (var stream = File.Create(Path.Combine(package.PackageDestination, string.Format("{0}.{1}.nupkg", package.Id, package.Version))))
                builder.Save(stream);
        }
    }
}
