/*
 * Runs a XAML component's initialization for an object, falling back to locating its compiled BAML
 * in the object's own assembly when the normal call fails. Initialize first calls
 * InitializeComponent dynamically; on failure it scans the assembly's "<Name>.g.resources" for a
 * .baml entry whose root object type matches the object's type, then loads it through a relative
 * pack URI that includes the assembly's version. The version in the URI ties loading to this exact
 * assembly when several versions are loaded. The obsolete overload instead builds the path from a
 * folder and the type name, runs its callback again, and reports a warning.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Baml2006;
using System.Xaml;

namespace Alrora.Core
{
    public static class XamlInitializer
    {
        /// <summary>
        /// Initialize this methods when you want to run the initialization of a xaml file,
        /// but need to do various checks to make sure of the outcome.
        /// </summary>
        public static bool Initialize(Object toInitialize)
        {
            try
            {
                ((dynamic)toInitialize).InitializeComponent();
                // False means InitializeComponent worked on the first try; a missing method also
                // lands in the catch, since the dynamic call throws when it cannot bind.
                return false;
            }
            catch (Exception ex1)
            {
                try
                {
                    Type type = (Type)toInitialize.GetType(); ;
                    System.Reflection.Assembly assembly = type.Assembly;
                    System.Reflection.AssemblyName assemblyName = assembly.GetName();

                    string xaml = string.Empty;
                    // WPF builds put compiled BAML into a resource named after the assembly, for
                    // example "Alrora.Core.g.resources" for an assembly named Alrora.Core.
                    string resource = string.Format("{0}.g.resources", assemblyName.Name);
                    Stream resourceStream = assembly.GetManifestResourceStream(resource);
                    if (resourceStream == null)
                    {
                        throw new Exception(string.Format("Could not find resource {0}", resource));
                    }

                    using (ResourceReader resourceReader = new ResourceReader(resourceStream))
                    {
                        foreach (System.Collections.DictionaryEntry entry in resourceReader)
                        {
                            string key = entry.Key.ToString();
                            // The first BAML whose root element type equals the object's type
                            // wins; a key such as "folder/page.baml" becomes "folder/page.xaml"
                            // for the URI.
                            if (key.EndsWith(".baml", StringComparison.InvariantCultureIgnoreCase) &&
                                XamlInitializer.IsType((Stream)entry.Value, type))
                            {
                                xaml = key.Replace(".baml", ".xaml");
                                break;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(xaml))
                    {
                        throw new Exception(string.Format("No baml file found for type {0} in {1}", type.Name, resource));
                    }

                    // The URI has the form "/Name;v<version>;component/folder/page.xaml", where
                    // <version> is the assembly's four-part version.
                    Application.LoadComponent(toInitialize, new Uri(string.Format("/{0};v{1};component/{2}", assemblyName.Name, assemblyName.Version, xaml), UriKind.Relative));
                    return true;
                }
                catch (Exception ex2)
                {
                    // The message of the fallback failure is kept and the original
                    // InitializeComponent failure becomes the inner exception, so both causes
                    // remain visible.
                    throw new Exception(ex2.Message, ex1);
                }
            }
        }

        /// <summary>
        /// Reads BAML nodes only up to the first StartObject, which is the root element, and
        /// compares its CLR full name with type; returns false if there is none.
        /// </summary>
        private static bool IsType(Stream bamlStream, Type type)
        {
            Baml2006Reader reader = new Baml2006Reader(bamlStream);
            while (reader.Read())
            {
                if (reader.NodeType == XamlNodeType.StartObject)
                {
                    return reader.Type.UnderlyingType.FullName == type.FullName;
                }
            }

            return false;
        }

        [Obsolete("Please use XamlInitializer.Initialize(this) in your UserControl initializer.")]
        public static void Initialize(Object toInitialize, System.Action xamlInit, string xamlPath, IDeviceUIParams deviceUIParams = null)
        {
            // Runs xamlInit; if it throws, loads "<xamlPath>/<TypeName>.xaml" from this assembly's
            // version and runs xamlInit again. Exceptions from that second attempt propagate to
            // the caller.
            Exception ex = null;
            try
            {
                xamlInit();
            }
            catch (Exception e)
            {
                ex = e;
            }
            finally
            {
                if (ex != null)
                {
                    //This is to deal with apps that load an old dll that is also loaded by the main App, 
                    //we must load the one in this Assembly location
                    System.Reflection.Assembly assembly = toInitialize.GetType().Assembly;
                    System.Reflection.AssemblyName assemblyName = assembly.GetName();

                    Uri uri = new Uri(string.Format("/{0};v{1};component/{2}/{3}.xaml", assemblyName.Name, assemblyName.Version, xamlPath, toInitialize.GetType().Name), UriKind.Relative);
                    Application.LoadComponent(toInitialize, uri);
                    xamlInit();

                    if (deviceUIParams != null)
                    {
                        // The warning is set only after the fallback load and the second xamlInit
                        // have both succeeded.
                        deviceUIParams.DeviceWarningMessage = string.Format("Warning: Multiple versions of the assembly {0} appear to be in use. This device is using {1}.", assemblyName.Name, assemblyName.Version);
                    }
                }
            }
        }
    }
}
