namespace Alrora.Client.Properties {
    /// <summary>
    /// The texts of Resources.resx: the licence text the About dialog shows and the group names
    /// the test-group dialog creates (one per line).
    /// </summary>
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Alrora.Client.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string licenses {
            get { return ResourceManager.GetString("licenses"); }
        }

        internal static string hospital_names {
            get { return ResourceManager.GetString("hospital_names"); }
        }
    }
}
