/*
 * Builds a C# device project by starting a Visual Studio automation server over COM.
 * GenerateProject copies the Template folder into a new temp directory, fills the placeholders of
 * the .vstemplate with the device name, description and icon, and has the IDE create the project
 * beside the solution file. It then references Alrora.Core.dll through AddAssemblies and, given a
 * custom code configuration, adds its references, converted code, resources and templates. The
 * finally block quits the IDE and deletes the temp directory, ignoring failures.
 */
namespace Alrora.Client.VisualStudioProjectCreation
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Alrora.Core;
    using Alrora.Device;
    using Alrora.Share;
    using Alrora.Share.Entity;
    using EnvDTE80;
    using Microsoft.Win32;
    using VSLangProj;

    public class AlroraProjectVisualStudio
    {
        /// <summary>
        /// Receives a progress text before each step; "Finished." comes only after the project is
        /// saved and the solution closed.
        /// </summary>
        public delegate void StatusUpdate(string status);
        
        /// <summary>
        /// Returns without a project and without error when the started server does not expose
        /// DTE2; every other failure is rethrown wrapped in a "Could not create Visual Studio
        /// project" exception.
        /// </summary>
        public static void GenerateProject(string solutionPath, string deviceName, string deviceDescription, string iconFileName, StatusUpdate update = null, WPFCustomCodeControlConfiguration customCodeControlConfiguration = null)
        {
            if (update != null)
            {
                update("Start project generation...");
            }

            // For "Devices\Lamp.sln" these give "Lamp.sln", the solution name passed to
            // AddFromTemplateEx, and "Devices", the project destination.
            string solutionName = Path.GetFileName(solutionPath);
            string solutionDirectoryPath = Path.GetDirectoryName(solutionPath);

            string tempPath = null;
            DTE2 dte = null;

            try
            {
                // Only null is rejected, as for a root path; a bare file name yields an empty
                // directory string and passes.
                if (solutionDirectoryPath == null)
                {
                    throw new Exception("Solution directory not found.");
                }

                // A random name gives each run its own folder for the copied template files and
                // the generated template.
                var tempDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
                tempPath = tempDir.FullName;

                if (update != null)
                {
                    update("Initializing VS automation...");
                }

                // default to dte 10
                string progId = "VisualStudio.DTE.10.0";
                // The ProgId starts at 10.0; an 11.0 servicing key raises it and a 12.0 key,
                // checked last, wins, so with both keys present 12.0 is used. Keys are read from
                // the 32-bit registry view.
                var installKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                var vs11IsntalledKey = installKey.OpenSubKey(@"SOFTWARE\Microsoft\DevDiv\VS\Servicing\11.0", false);
                if (vs11IsntalledKey != null)
                {
                    progId = "VisualStudio.DTE.11.0";
                }

                // if dte 12 exists, use that, otherwise default to dte 11
                var vs12IsntalledKey = installKey.OpenSubKey(@"SOFTWARE\Microsoft\DevDiv\VS\Servicing\12.0", false);
                if (vs12IsntalledKey != null)
                {
                    progId = "VisualStudio.DTE.12.0";
                }

                // For an unregistered ProgId this returns null and CreateInstance then throws,
                // which ends up wrapped below.
                Type type = Type.GetTypeFromProgID(progId);
                dte = Activator.CreateInstance(type, true) as DTE2;
                if (dte == null)
                {
                    return;
                }

                MessageFilter.Register();

                if (update != null)
                {
                    update("Creating container solution...");
                }

                // The Solution4 cast is needed for AddFromTemplateEx and throws if the solution
                // object does not support it.
                var solution = (EnvDTE100.Solution4)dte.Solution;

                if (update != null)
                {
                    update("Reading VS template...");
                }

                // Resolved against the current working directory, unlike AddAssemblies, which uses
                // the running assembly's folder.
                var templatePath = Path.Combine(Path.Combine(Path.Combine(Environment.CurrentDirectory, "VisualStudioProjectCreation"), "Template"), "csDeviceLibrary.vstemplate");
                var template = File.ReadAllText(templatePath);
                
                if (update != null)
                {
                    update("Copying project files...");
                }

                string sourceDirectoryPath = Path.GetDirectoryName(templatePath);
                if (sourceDirectoryPath == null)
                {
                    throw new Exception("Template path not found.");
                }

                // Copies only top-level files, overwriting, so the generated template finds its
                // files beside it in the temp directory.
                foreach (var sourceFile in Directory.GetFiles(sourceDirectoryPath))
                {
                    string destFileName = Path.GetFileName(sourceFile);
                    if (destFileName != null)
                    {
                        File.Copy(sourceFile, Path.Combine(tempPath, destFileName), true);
                    }
                }

                if (update != null)
                {
                    update("Creating device icon...");
                }

                string iconDestFile = "DeviceIcon.png";

                // If we are given an arbitrary name for the device, copy the image to our temp project location
                // Otherwise, ensue that we are using a device icon called DeviceIcon.png
                if (string.IsNullOrWhiteSpace(iconFileName))
                {
                    // A blank name falls back to DeviceIcon.png, relying on a file of that name
                    // among the copied template files.
                    iconFileName = iconDestFile;
                }
                else
                {
                    // Copy the selected icon file to our temp location
                    string filenameOnly = Path.GetFileName(iconFileName);
                    string destFilename = Path.Combine(tempPath, filenameOnly);
                    File.Copy(iconFileName, destFilename, true);
                    // Only the file name goes into the template: "art\lamp.png" is copied to the
                    // temp directory and substituted as "lamp.png".
                    iconFileName = Path.GetFileName(iconFileName);
                }

                // Each Replace is ordinal and replaces every occurrence; a null value removes the
                // placeholder.
                template = template.Replace("__customdevicename", deviceName);
                template = template.Replace("__customdevicedescription", deviceDescription);
                template = template.Replace("__iconfile", iconFileName);

                // Written next to the copied files under a new name, so the original template
                // stays untouched.
                string strTemplatePath = Path.Combine(tempPath, "csDeviceLibraryDynamic.vstemplate");
                File.WriteAllText(strTemplatePath, template);

                if (update != null)
                {
                    update("Adding project to solution...");
                }

                // Options stays 0; the project is named after the device and placed under the
                // solution directory.
                var newProject = solution.AddFromTemplateEx(strTemplatePath, solutionDirectoryPath, deviceName, solutionName, false);

                // If the project was not added by name and the only project it solution is selected, pick up the existing 
                if (newProject == null)
                {
                    // Falls back to the solution's first project; First throws when there is none,
                    // and a non-Project result is caught by the next check.
                    newProject = solution.Projects.Cast<dynamic>().First() as EnvDTE.Project;

                }

                if (newProject == null)
                {
                    throw new Exception("Failed to generate Visual Studio project.");
                }

                // The dynamic conversion is checked at run time and throws if the project object
                // is not a VSProject.
                VSProject project = (VSProject)(dynamic)newProject.Object;

                if (update != null)
                {
                    update("Adding referenced assemblies...");
                }

                // Alrora.Core.dll is referenced from the directory of the running assembly, so
                // it must be deployed next to this executable.
                AddAssemblies(project, "Alrora.Core.dll");


                // Stays empty unless the custom-code block fails; a non-empty value is thrown only
                // after the project is saved and the solution closed.
                string warnings = string.Empty;

                // Copy custom code to the project
                if (customCodeControlConfiguration != null)
                {
                    try
                    {
                        // Add assembly references
                        foreach (var asmFile in customCodeControlConfiguration.References)
                        {
                            // Entries without a service URL become assembly references, by the
                            // resolver's path when it has one, otherwise by full assembly name.
                            if (string.IsNullOrWhiteSpace(asmFile.ServiceReferenceUrl))
                            {
                                string assemblyPath = AssemblyResolver.Instance.GetAssemblyPath(asmFile.AssemblyName);
                                project.References.Add(string.IsNullOrEmpty(assemblyPath) ? asmFile.AssemblyName.FullName : assemblyPath);
                            }
                            else
                            {
                                project.AddWebReference(asmFile.ServiceReferenceUrl);
                            }
                        }

                        // Add project code files
                        string tempFolder = Path.GetTempPath();

                        foreach (var codeFile in customCodeControlConfiguration.CodeFiles)
                        {
                            string codeConverted = codeFile.Code;
                            // With deviceName "Lamp", "namespace Alrora.Device" becomes "namespace
                            // Lamp", "class CustomDevice" becomes "class Lamp", ":
                            // BaseCustomDevice" becomes ": BaseDevice<LampConfiguration>" and "
                            // CustomDevice()" becomes " Lamp()", matching case-insensitively and
                            // everywhere.
                            codeConverted = codeConverted.Replace("namespace Alrora.Device", "namespace " + deviceName, StringComparison.InvariantCultureIgnoreCase);
                            codeConverted = codeConverted.Replace("class CustomDevice", "class " + deviceName, StringComparison.InvariantCultureIgnoreCase);
                            codeConverted = codeConverted.Replace(": BaseCustomDevice", ": BaseDevice<" + deviceName + "Configuration>", StringComparison.InvariantCultureIgnoreCase);
                            codeConverted = codeConverted.Replace(" CustomDevice()", " " + deviceName + "()", StringComparison.InvariantCultureIgnoreCase);
                            // Code files go to the shared temp root, not tempPath, so the finally
                            // block does not remove them.
                            string codeFileName = codeFile.CodeFileName + ".cs";

                                // The primary file replaces the template's Device.cs: the first
                                // top-level item of that name is removed from the project and its
                                // file deleted, and the new code is saved as Device.cs whatever
                                // its configured name.
                                if (codeFile.IsPrimaryCode)
                                {
                                    foreach (EnvDTE.ProjectItem ProjectFile in project.Project.ProjectItems)
                                    {
                                        if (ProjectFile.Name == "Device.cs")
                                        {
                                            string deviceFilePath = ProjectFile[0];
                                            ProjectFile.Remove();
                                            File.Delete(deviceFilePath);
                                            break;
                                        }
                                    }

                                    // The plugin attribute goes before the first "public class",
                                    // or failing that the first "public partial class"; with
                                    // neither, the code is saved without it.
                                    int classIndex = codeConverted.IndexOf("public class", StringComparison.InvariantCultureIgnoreCase);
                                    if (classIndex < 0)
                                    {
                                        classIndex = codeConverted.IndexOf("public partial class", StringComparison.InvariantCultureIgnoreCase);
                                    }
                                
                                    if (classIndex >= 0)
                                    {
                                        // The attribute names a factory type of deviceName plus
                                        // "Factory", for example LampFactory, so the project must
                                        // define that type to build.
                                        codeConverted = codeConverted.Insert(classIndex, "[DevicePlugin(\"" + deviceName + "\", \"Provides some custom functionality...\", DeviceDefinitionFlags.None, typeof(object), typeof(object), typeof(" + deviceName + "Factory))]\r\n");
                                    }
                                codeFileName = "Device.cs";
                            }

                            string destCodeFileName = Path.Combine(tempFolder, codeFileName);
                            File.WriteAllText(destCodeFileName, codeConverted);
                            project.Project.ProjectItems.AddFromFileCopy(destCodeFileName);
                        }

                        if (customCodeControlConfiguration.Resources.Any())
                        {
                            // The folder is created only when there is at least one resource,
                            // using the folder Kind GUID.
                            EnvDTE.ProjectItem resourceFolder = project.Project.ProjectItems.AddFolder("Resources", "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}");
                            foreach (AssemblyFile resFile in customCodeControlConfiguration.Resources)
                            {
                                string destResFileName = Path.Combine(tempFolder, resFile.AssemblyNameString);
                                File.WriteAllBytes(destResFileName, resFile.GetFileBytes());
                                // AddFromFileCopy copies the temp file into the project, as is
                                // done for code and templates.
                                EnvDTE.ProjectItem resourceX = resourceFolder.ProjectItems.AddFromFileCopy(destResFileName);
                                // Resources and templates both get BuildAction 7.
                                resourceX.Properties.Item("BuildAction").Value = 7;
                            }
                        }

                        if (customCodeControlConfiguration.Templates.Any())
                        {
                            EnvDTE.ProjectItem templatesFolder = project.Project.ProjectItems.AddFolder("Templates", "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}");
                            foreach (CodeFile templateFile in customCodeControlConfiguration.Templates)
                            {
                                // Templates keep CodeFileName as given, without the ".cs" that
                                // code files get.
                                string destResFileName = Path.Combine(tempFolder, templateFile.CodeFileName);
                                File.WriteAllText(destResFileName, templateFile.Code);
                                EnvDTE.ProjectItem templateX = templatesFolder.ProjectItems.AddFromFileCopy(destResFileName);
                                templateX.Properties.Item("BuildAction").Value = 7;
                            }
                        }
                    }
                    catch
                    {
                        // Any failure ends the whole block, so later items are skipped too; only
                        // this general message remains.
                        warnings = "One or more items were not copied from the custom code device to the device project. Please manually copy any missing files.";
                    }
                }

                // For device "Lamp" the project is saved as Lamp.csproj in the solution directory.
                newProject.Save(Path.Combine(solutionDirectoryPath, deviceName + ".csproj"));

                // Closes with saving, then drops the filter; dte.Quit in the finally block runs
                // after this.
                solution.Close(true);
                MessageFilter.Revoke();

                if (update != null)
                {
                    update("Finished.");
                }

                if (!string.IsNullOrWhiteSpace(warnings))
                {
                    // The caller gets this as the inner exception of the wrapper below, though the
                    // project is already saved.
                    throw new Exception(warnings);
                }
            }
            catch (Exception err)
            {
                throw new Exception("Could not create Visual Studio project", err);
            }
            finally
            {
                if (dte != null)
                {
                    try
                    {
                        dte.Quit();
                    }
                    catch
                    {
                    }
                }

                if (tempPath != null)
                {
                    try
                    {
                        // Removes the temp directory recursively; failures are ignored, and files
                        // written to the temp root stay.
                        Directory.Delete(tempPath, true);
                    }
                    catch
                    {
                    }
                }
            }
        }

        private static void AddAssemblies(VSProject project, params string[] assemblies)
        {
            // Each name is resolved against the directory of the running assembly, giving for
            // example that folder's Alrora.Core.dll; with no directory nothing is added.
            var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            
            if (dir == null)
            {
                return;
            }
            
            foreach (var assembly in assemblies)
            {
                project.References.Add(Path.Combine(dir, assembly));
            }
        }
    }
}
