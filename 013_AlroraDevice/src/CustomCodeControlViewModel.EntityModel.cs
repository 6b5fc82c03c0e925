/*
 * Builds an Entity Framework model for the code editor from a live database and stores the results
 * in the project configuration. CreateEF either reuses the connection, provider and table filters
 * stored on an existing entity code file, or asks the user for a connection and model name. It
 * then fetches the schema and an EDMX through the IProxyHost service and lets the user choose
 * tables. It adds stored-procedure function imports, stores the CSDL, SSDL and MSL parts as
 * resources, and writes a generated Model file and a Factory file. Finally it patches the matching
 * Repository documents' imports and queues a compile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Metadata.Edm;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Alrora.Core;
using Alrora.Core.GenericDatabaseConnection;
using Alrora.EdmGenerator;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Device
{
  public partial class CustomCodeControlViewModel : ViewModelBase, IDataErrorInfo
  {
	  /// <summary>
	  /// A null codeFile means a new model built from a dialog; otherwise the model is regenerated
	  /// from the settings saved on that file by an earlier run. Because the method is async void,
	  /// no exception can reach the caller, so the outer catch is the only place errors are
	  /// reported.
	  /// </summary>
	  private async void CreateEF(CodeFile codeFile)
	  {
	    // One progress bar instance is added and removed around each remote call. The outer
	    // finally removes it whichever path exits.
	    var pb = WPFHelpers.CreateIndeterminateProgressBar();
	    try
	    {
	      string modelName = string.Empty;
	      if(codeFile == null)
	      {
	        // Falls back to a built-in connection string and provider when none has been
	        // remembered from a previous run.
	        var connectionString = Config.LastConnectionString ?? "Data Source=.\\SqlExpress;Initial Catalog=ELDETOR_Alrora;Integrated Security=true;";
	        var provider = Config.LastProvider ?? "System.Data.SqlClient";
	        var dialog = new GenericConnectionStringDialog(DeviceUiParams) { Owner = OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
	        dialog.DatabaseConnectionControl.SetConnectionString(provider, connectionString);
	        if(dialog.ShowDialog() == true)
	        {
	          modelName = dialog.ModelName;
	          // Loops while a Model or Factory file with the chosen name already exists.
	          // Confirming the overwrite leaves the loop, declining reopens a fresh dialog, and
	          // cancelling that dialog aborts the whole operation.
	          while(Config.CodeFiles.Any(x => string.CompareOrdinal(x.CodeFileName, dialog.ModelName + "Model") == 0) ||
	            Config.CodeFiles.Any(x => string.CompareOrdinal(x.CodeFileName, dialog.ModelName + "Factory") == 0))
	          {
	            if(MessageDialog.Show("Code files with the same database name already exist. " +
	              "Continuing will overwrite existing model and factory class files. Continue?", "Overwrite?", false, MessageDialogStyle.OkCancel, true) == true)
	            {
	              break;
	            }
	            dialog = new GenericConnectionStringDialog(DeviceUiParams) { Owner = OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
	            dialog.DatabaseConnectionControl.SetConnectionString(provider, connectionString);
	            if(dialog.ShowDialog() != true)
	            {
	              return;
	            }
	          }
	          // The name is read again because the dialog may have been replaced inside the loop.
	          modelName = dialog.ModelName;
	          Config.LastConnectionString = dialog.DatabaseConnectionControl.ConnectionString;
	          Config.LastProvider = dialog.DatabaseConnectionControl.SelectedProvider;
	        }
	        else
	        {
	          return;
	        }
	      }

				// The generated model needs the assemblies of DataMemberAttribute, IDbConnection
				// and EntityObject. Each one is added to both the config references and the editor
				// project only when no reference with the same full name exists, so repeated runs
				// add no duplicates.
				var dataMemberAssemblyName = typeof(DataMemberAttribute).Assembly.FullName;
				if(Config.References.All(x => string.CompareOrdinal(x.AssemblyNameString, dataMemberAssemblyName) != 0))
	      {
	        Config.References.Add(new AssemblyFile { Include = true, AssemblyNameString = dataMemberAssemblyName, IsGac = true });
	        EditorProject.AssemblyReferences.Add(dataMemberAssemblyName);
	      }

				var idbConnectionAssemblyName = typeof(IDbConnection).Assembly.FullName;
				if(Config.References.All(x => string.CompareOrdinal(x.AssemblyNameString, idbConnectionAssemblyName) != 0))
	      {
	        Config.References.Add(new AssemblyFile { Include = true, AssemblyNameString = idbConnectionAssemblyName, IsGac = true });
	        EditorProject.AssemblyReferences.Add(idbConnectionAssemblyName);
	      }

				var entityObjectAssemblyname = typeof(System.Data.Entity.Core.Objects.DataClasses.EntityObject).Assembly.FullName;
				if(Config.References.All(x => string.CompareOrdinal(x.AssemblyNameString, entityObjectAssemblyname) != 0))
	      {
	        Config.References.Add(new AssemblyFile { Include = true, AssemblyNameString = entityObjectAssemblyname, IsGac = true });
	        EditorProject.AssemblyReferences.Add(entityObjectAssemblyname);
	      }

	      string efName;
	      string connStr;
	      string providerName;
	      if(codeFile != null)
	      {
	        connStr = codeFile.ConnectionString;
	        providerName = codeFile.Provider;
	        // Strips every occurrence of "Model" from the stored file name, so "SalesModel" gives
	        // "Sales". This is the base name that all the Context, Model, Factory and Repository
	        // names are built from.
	        efName = codeFile.CodeFileName.Replace("Model", "");
	      }
	      else
	      {
	        connStr = Config.LastConnectionString;
	        providerName = Config.LastProvider;
	        // The default name applies only when the dialog returned a null ModelName.
	        efName = modelName ?? "DatabaseEntities";
	      }

	      var proxy = ServiceProvider.GetInstance<IProxyHost>();
	      if(proxy == null)
	      {
	        throw new Exception("Unable to find IProxyHost service");
	      }

				List<ContextItem> schema;
	      try
	      {
	        DeviceUiParams.ProgressBars.Add(pb);
	        schema = (await proxy.GetDatabaseSchemaAsync(DeviceUiParams, providerName, connStr));
	      }
	      catch(Exception ex)
	      {
	        // Wraps the failure with its full exception chain. The outer catch then shows it to
	        // the user.
	        throw new Exception(string.Format("Failed to retrieve database schema: {0}", ex.GetExceptionChain()));
	      }
	      finally
	      {
	        DeviceUiParams.ProgressBars.Remove(pb);
	      }

	      List<ContextItem> efFilters = null;
	      if(codeFile != null)
	      {
	        efFilters = codeFile.EfFilters;
	      }

	      // Passes the previously saved filters so the selection starts from the last choice. A
	      // null result means the user cancelled, and everything after this is skipped.
	      efFilters = UiMethods.SelectTables(schema, efFilters);
	      DeviceUiParams.ProgressBars.Add(pb);
	      if(efFilters != null)
	        {
	        var edmx = await proxy.GetDatabaseEDMXAsync(DeviceUiParams, providerName, connStr, efName, efFilters);
					var xdoc = XDocument.Parse(edmx);
	        var csdl = EdmGenerator.EdmGenerator.GetCsdlFromEdmx(xdoc);
	        var ssdl = EdmGenerator.EdmGenerator.GetSsdlFromEdmx(xdoc);
	        var msl = EdmGenerator.EdmGenerator.GetMslFromEdmx(xdoc);

	        string errors; List<string> warnings;
	        var db = EdmGenerator.EdmGenerator.ParseEdmx(edmx, out errors, out warnings);

	        if(warnings != null && warnings.Any())
	        {
	          MessageDialog.ShowFormat("EF Warning(s)", false, MessageDialogStyle.Ok, "The following warning(s) were returned from your database schema:\n{0}", warnings.Stringify("\n"));
	        }

	        // Stored procedures chosen by the user are not emitted as function imports by the EDMX
	        // step. They are added to the conceptual and mapping parts here.
	        var collapsedProcedures = efFilters.Where(x => x.TypeName == "Procedure").ToList();
	        if(collapsedProcedures.Any())
	        {
						var outputFunctions = EdmGenerator.EdmGenerator.ParseItems(db, errors);
	          var schemaElement = csdl.Elements().First();
	          var ns = schemaElement.GetDefaultNamespace();
						var mapping = msl.Elements().First();
						var ssdlNs = mapping.GetDefaultNamespace();
						foreach(var sp in collapsedProcedures.Where(x => x.TypeName == "Procedure"))
	          {
							var match = outputFunctions.FirstOrDefault(x => x.Name == sp.Name);
							if(match != null &&
							  match.IsComposable != true)
							{
								// Only non-composable procedures with a parsed match get an
								// import. A null BaseTypeName yields null content, which XElement
								// ignores, so no ReturnType attribute is written.
								var f = new XElement(ns + "FunctionImport",
									new XAttribute("Name", sp.Name),
									match.BaseTypeName == null ? null : new XAttribute("ReturnType", "Collection(" + match.BaseTypeName + ")"));

								foreach(var parameter in match.Parameters)
								{
									f.Add(
										new XElement(ns + "Parameter",
											new XAttribute("Name", parameter.Name),
											new XAttribute("Type", parameter.BaseTypeName),
											new XAttribute("Mode", parameter.Mode)));
								}

								// schemaElement and mapping are children of csdl and msl, so these
								// additions also appear in the resources saved below.
								schemaElement.Add(f);

								mapping.Add(new XElement(ssdlNs + "FunctionImportMapping", new XAttribute("FunctionImportName", sp.Name), new XAttribute("FunctionName", match.NamespaceName + "." + sp.Name)));
							}
	          }
	          // Rebuilds the EDMX from the edited parts so that code generation sees the added
	          // function imports.
	          edmx = EdmGenerator.EdmGenerator.ToEdmx(csdl.ToString(), ssdl.ToString(), msl.ToString());
					}

				  var oldCsdl = Config.Resources.FirstOrDefault(x => string.CompareOrdinal(x.Include ? x.AssemblyNameString : x.Path, efName + "Context.csdl") == 0);
	        if(oldCsdl != null)
	        {
	          Config.Resources.Remove(oldCsdl);
	        }
				  var oldSsdl = Config.Resources.FirstOrDefault(x => string.CompareOrdinal(x.Include ? x.AssemblyNameString : x.Path, efName + "Context.ssdl") == 0);
	        if(oldSsdl != null)
	        {
	          Config.Resources.Remove(oldSsdl);
	        }
				  var oldMsl = Config.Resources.FirstOrDefault(x => string.CompareOrdinal(x.Include ? x.AssemblyNameString : x.Path, efName + "Context.msl") == 0);
	        if(oldMsl != null)
	        {
	          Config.Resources.Remove(oldMsl);
	        }
	        Config.Resources.Add(new AssemblyFile(efName + "Context.csdl", Encoding.UTF8.GetBytes(csdl.ToString())));
	        Config.Resources.Add(new AssemblyFile(efName + "Context.ssdl", Encoding.UTF8.GetBytes(ssdl.ToString())));
	        Config.Resources.Add(new AssemblyFile(efName + "Context.msl", Encoding.UTF8.GetBytes(msl.ToString())));

	        // The flag selects C# output; otherwise Visual Basic is generated.
	        string code = EdmGenerator.EdmGenerator.CodeGen(edmx, Config.Language == Language.CSharp);

	        // The generated context class name has 32 characters after "<name>Context_". For
	        // example, "SalesContext_" followed by 32 characters is renamed to "SalesContext" so
	        // the factory's "new {0}(...)" compiles. In C# the constructor name must change too,
	        // while VB constructors are named New and need no change.
	        string contextClassPrefix = efName + "Context_";
	        int modelNameIndex = code.IndexOf(contextClassPrefix, StringComparison.Ordinal);
	        if(modelNameIndex >= 0)
	        {
	          string modelGuid = code.Substring(modelNameIndex + contextClassPrefix.Length, 32);
	          if(Config.Language == Language.CSharp)
	          {
	            code = code.Replace("public partial class " + contextClassPrefix + modelGuid, "public partial class " + efName + "Context");
	            code = code.Replace("public " + contextClassPrefix + modelGuid + "(", "public " + efName + "Context(");
	          }
	          else
	          {
	            code = code.Replace("Public Partial Class " + contextClassPrefix + modelGuid, "Public Partial Class " + efName + "Context");
	          }
	        }

	        string context;
	        if(Config.Language == Language.CSharp)
	        {
	          // The format arguments are {0} the context class, {1} the provider, {2} the provider
	          // connection string and {3} the model namespace. Doubled braces are literal braces.
	          // The generated factory builds the entity connection string once, caches it in a
	          // static field, and returns a new context on every call.
	          context =
	            string.Format(
	              "using {3};\r\n" +
	              "\r\n" +
	              "namespace Alrora.Device\r\n" +
	              "{{\r\n" +
	              "  public class {0}Factory\r\n" +
	              "  {{\r\n" +
	              "    private static string m_ConnectionString;\r\n" +
	              "    public static {0} CreateContext()\r\n" +
	              "    {{\r\n" +
	              "      if(m_ConnectionString == null)\r\n" +
	              "      {{\r\n" +
	              "\t      m_ConnectionString = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder\r\n" +
	              "\t      {{\r\n" +
	              "\t\t        Metadata = string.Format(\"res://{{0}}/{0}.csdl|res://{{0}}/{0}.ssdl|res://{{0}}/{0}.msl\", typeof({0}).Assembly.FullName),\r\n" +
	              "\t\t        Provider = \"{1}\",\r\n" +
	              "\t\t        ProviderConnectionString = @\"{2}\",\r\n" +
	              "\t      }}.ConnectionString;\r\n" +
	              "\t\t\t}}\r\n" +
	              "\t    return new {0}(m_ConnectionString);\r\n" +
	              "    }}\r\n" +
	              "  }}\r\n" +
	              "}}", efName + "Context", providerName, connStr, efName + "Model");
	        }
	        else
	        {
	          context =
	            string.Format(
	              "Imports {3}\r\n" +
	              "\r\n" +
	              "Namespace Alrora.Device\r\n" +
	              "  Public Class {0}Factory\r\n" +
	              "    Private Shared m_ConnectionString As String\r\n" +
	              "    Public Shared Function CreateContext() As {0}\r\n" +
	              "      If m_ConnectionString Is Nothing Then \r\n" +
	              "\t\t\t  Dim cn As New System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder() With _\r\n" +
	              "\t\t\t  {{\r\n" +
	              "\t\t        .Metadata = string.Format(\"res://{{0}}/{0}.csdl|res://{{0}}/{0}.ssdl|res://{{0}}/{0}.msl\", GetType({0}).Assembly.FullName), _\r\n" +
	              "\t\t        .Provider = \"{1}\", _\r\n" +
	              "\t\t        .ProviderConnectionString = \"{2}\"\r\n" +
	              "\t\t\t  }}\r\n" +
	              "        m_ConnectionString = cn.ConnectionString\r\n" +
	              "      End If\t\t\t\t\t\r\n" +
	              "\t\t\tReturn New {0}(m_ConnectionString)\r\n" +
	              "\t\tEnd Function\r\n" +
	              "  End Class\r\n" +
	              "End Namespace", efName + "Context", providerName, connStr, efName + "Model");
	        }

					// Both sides get the same extension, so this removes any existing file with
					// the same base name before the new one is added.
					Config.CodeFiles.Remove(x => string.CompareOrdinal(x.CodeFileName + (Config.Language == Language.CSharp ? ".cs" : ".vb"), efName + "Factory" + (Config.Language == Language.CSharp ? ".cs" : ".vb")) == 0);
	        Config.CodeFiles.Add(new CodeFile { Code = context, CodeFileName = efName + "Factory" });

	        Config.CodeFiles.Remove(x => string.CompareOrdinal(x.CodeFileName + (Config.Language == Language.CSharp ? ".cs" : ".vb"), efName + "Model" + (Config.Language == Language.CSharp ? ".cs" : ".vb")) == 0);
	        // The connection, provider and filters stored here are what a later regeneration with
	        // this code file reads back.
	        Config.CodeFiles.Add(new CodeFile { Code = code, CodeFileName = efName + "Model", IsEntity = true, ConnectionString = connStr, Provider = providerName, EfFilters = efFilters });

	        const int delay = 1000;

				  var modelUsingCode = Config.Language == Language.CSharp
	          ? string.Format("using {0}Model;", efName)
	          : string.Format( "Imports {0}Model", efName);

	        string objectsUsingCode = (Config.Language == Language.CSharp
	          ? "using System.Data.Entity.Core.Objects;"
	          : "Imports System.Data.Entity.Core.Objects");

	        // Only open documents whose name without extension is "<name>Repository", compared
	        // case-insensitively, are patched.
	        foreach(var doc in CodeFileDocuments.Where(x => StringComparer.OrdinalIgnoreCase.Compare(Path.GetFileNameWithoutExtension(x.CodeFile.CodeFileName), efName + "Repository") == 0))
	        {
	          // Each missing import is inserted just before the first "using System;" or "Imports
	          // System" line. If no such line exists, the document is left unchanged.
	          if(doc.Document.Text.IndexOf(modelUsingCode, StringComparison.Ordinal) < 0)
	          {
	            int position = doc.Document.Text.IndexOf(Config.Language == Language.CSharp ? "using System;" : "Imports System", StringComparison.Ordinal);
	            if(position >= 0)
	            {
	              doc.Document.Text = doc.Document.Text.Insert(position, modelUsingCode + "\r\n");
	            }
	          }
	          if(doc.Document.Text.IndexOf(objectsUsingCode, StringComparison.Ordinal) < 0)
	          {
	            int position = doc.Document.Text.IndexOf(Config.Language == Language.CSharp ? "using System;" : "Imports System", StringComparison.Ordinal);
	            if(position >= 0)
	            {
	              doc.Document.Text = doc.Document.Text.Insert(position, objectsUsingCode + "\r\n");
	            }
	          }
	        }

					// Compiles after a delay of 1000 so the new files and edited documents are
					// built together.
					QueueCompile(delay);
	      }
	    }
	    catch(Exception ex)
	    {
        MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Failed to retreive database entity information: {0}", ex);
      }
	    finally
	    {
	      DeviceUiParams.ProgressBars.Remove(pb);
	      // Makes WPF re-evaluate command availability now that the operation has finished.
	      InvalidateRequerySuggested();
	    }
	  }
  }
}
