using System.Reflection;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Alrora.Core
{
	//     PluginManifest stores the names of the assemblies that make up an
	//     (extended, external) application, the names of its plugin classes
	//     and the name of the plugin assembly.
	[DataContract]
    public class PluginManifest
    {
		/// <summary>
		/// Serialized by DataContractSerializer; a member without [DataMember] is left out of the
		/// serialized form and stays null after deserializing.
		/// </summary>
		[DataMember]
		public List<string> PluginClassName { get; set ;}
	
		[DataMember]
		public List<string> AssemblyNameStrings { get; set ;}

		[DataMember]
		public string PluginAssemblyNameString { get; set ;}
		
    }

	/// <summary>
	/// Maps an assembly name, with the plugin class that uses it, to the host's internal assembly
	/// name.
	/// </summary>
	public interface IInternalReferenceProvider
	{
		string GetInternalAssemblyName(AssemblyName assemblyName, string pluginClassName);
	}

}
