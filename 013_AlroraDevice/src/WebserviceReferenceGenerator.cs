using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Alrora.Share;

namespace Alrora.Device
{
    /// <summary>
    /// Webservice reference generator is a tool to generate client code that is used to consume a particular web Service
    /// based on its WSDL. The generated code can be used like manual webservice reference. More information on the Web
    /// service client is availble on MSDN.
    /// </summary>
    public class WebserviceReferenceGenerator
    {
        /// <summary>
        /// Gets the available services as ContractDescription.
        /// </summary>
        /// <value>The available services.</value>
        public List<ContractDescription> AvailableServices { private set; get; }

        /// <summary>
        /// Gets or sets the Maximme Receive Buffer size.
        /// </summary>
        /// <value>The size of the max receive buffer.</value>
        public long MaxReceiveBufferSize { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="WebserviceReferenceGenerator"/> class.
        /// </summary>
        public WebserviceReferenceGenerator()
        {
            AvailableServices = new List<ContractDescription>();
            // The value is read when GetMetadataImporter builds the transport, so a change made
            // before GenerateServiceReferenceCode still applies. 65536 * 5 = 327680 bytes.
            MaxReceiveBufferSize = 65536*5; //65536 = 1024 * 64 = 64KB Making it 320KB
        }

        /// <summary>
        /// Generates the code for consuming the web service. 
        /// </summary>
        /// <param name="webServiceUri">The web service URI.</param>
        /// <param name="lang">The language you used for generating code with.</param>
        /// <returns>A string containing the code.</returns>
        public string GenerateServiceReferenceCode(string webServiceUri, Language lang)
        {
           // AvailableServices is cleared and refilled on every call, so it only reflects the most
           // recent URI.
           return GenerateCode(webServiceUri, lang);
        }


        /// <summary>
        /// Generates the code.
        /// </summary>
        /// <param name="webServiceUri">The service URI.</param>
        /// <param name="lang">The language.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">
        /// Web Service Not Found
        /// or
        /// There where errors during code generation.
        /// </exception>
        private string GenerateCode(string webServiceUri, Language lang)
        {
            //Empty List
            AvailableServices.Clear();
            //Validate param
            if (string.IsNullOrEmpty(webServiceUri)) throw new Exception("Web Service Not Found");

            // Create Metadata Importer for supplied wsdl
            MetadataImporter metadataImporter = GetMetadataImporter(webServiceUri);

            //Adding custom converters so we properly handle DataSet and DataTable 
            AddCustomConvertHandling(metadataImporter);

            //Get the service contract generator ready
            var serviceContractGenerator = new ServiceContractGenerator
            {
                Options = ServiceContractGenerationOptions.ChannelInterface
           };

            // Add contracts defined in wsdl to available contracts
            Collection<ContractDescription> availableContracts = metadataImporter.ImportAllContracts();
            //Import available Endpoints defined in wsdl
            metadataImporter.ImportAllEndpoints();

            //Iterat available contracts
            foreach (var contractDescription in availableContracts)
            {
                //Add to our properity
                AvailableServices.Add(contractDescription);

                // Generate Client for this contract
                serviceContractGenerator.GenerateServiceContractType(contractDescription);
            }

            //Check errors
            if (serviceContractGenerator.Errors.Count > 0) throw new Exception("There were errors during code generation.");



            //Make the string we need for the code generator
            string languageString = lang == Language.CSharp ? "C#" : "VisualBasic";

            //Get the code generator which we'll use to generate a string
            CodeDomProvider codeDomProvider = CodeDomProvider.CreateProvider(languageString);

            //Preppare our string so after that we can start filling it with the generated code
            var stringBuilder = new System.Text.StringBuilder();
            // The writer fills this same builder, which GetStringBuilder returns after Flush.
            var stringWriter = new StringWriter(stringBuilder);

            //Lets the codeDomProvider start generating the code
            codeDomProvider.GenerateCodeFromCompileUnit(
                    serviceContractGenerator.TargetCompileUnit, stringWriter, new CodeGeneratorOptions());
            stringWriter.Flush();

            //return the generated code as a string value
            return stringWriter.GetStringBuilder().ToString();
        }

        /// <summary>
        /// Must run before ImportAllContracts, because the WSDL importer reads this state while
        /// importing the schema types.
        /// </summary>
        private void AddCustomConvertHandling(MetadataImporter importer)
        {
            var vBXsdDataContractImporter = new XsdDataContractImporter
                                            {
                                                Options = new ImportOptions {ImportXmlType = true, GenerateSerializable = true},
                                            };
            // Referenced types make schemas for DataTable and DataSet map to the existing
            // framework types instead of generated classes.
            vBXsdDataContractImporter.Options.ReferencedTypes.Add(typeof(System.Data.DataTable));
            vBXsdDataContractImporter.Options.ReferencedTypes.Add(typeof(System.Data.DataSet));
            
            // Store importer object for later use when generating the actual code
            importer.State.Add(typeof(XsdDataContractImporter), vBXsdDataContractImporter);
        }

        /// <summary>
        /// The binding contains only the single transport element passed in. isGetForWsdl switches
        /// from a metadata exchange request to an HTTP GET of the URI.
        /// </summary>
        private MetadataImporter GetMetadataImporter(string webServiceUri, BindingElement bindingElement, bool isGetForWsdl = false)
        {
            var bindingElements = new[] { bindingElement };

            // Create Custom binding with the required HTTP transport binding element
            var customBinding = new CustomBinding(bindingElements);

            //Create metadata client for the required binding type
            MetadataExchangeClient metadataExchangeClient = new MetadataExchangeClient(customBinding)
                                                            {
                                                                //Resolve dependencies of exchanged metadata.
                                                                ResolveMetadataReferences = true,
                                                                //Setting to 1000 so the reference resolver will be able to dig really deep
                                                                MaximumResolvedReferences = 1000,
                                                            };

            // Get the metadataset available at the webserviceUri
            MetadataSet metadataSet = isGetForWsdl ? metadataExchangeClient.GetMetadata(new Uri(webServiceUri), MetadataExchangeClientMode.HttpGet)
                : metadataExchangeClient.GetMetadata(new EndpointAddress(webServiceUri));

            // Create importers for all metadata elements
            var wsdlImporter = new WsdlImporter(metadataSet);

            // Give back the metadataImporter so the calling method can use it.
            return wsdlImporter;
        }

        private MetadataImporter GetMetadataImporter(string webServiceUri)
        {
            var uri = new Uri(webServiceUri);

            if (uri.Scheme == "http" || uri.Scheme == "https")
            {
                // The HTTP and HTTPS branches are configured the same way, with the same size
                // limit and host name matching.
                var transport = uri.Scheme == "http"
                    ? new HttpTransportBindingElement
                    {
                        //Making sure we can received really big message bodies (this is for DataSet and DataTables usually)
                        MaxReceivedMessageSize = MaxReceiveBufferSize,
                        HostNameComparisonMode = HostNameComparisonMode.WeakWildcard
                    } :
                        new HttpsTransportBindingElement
                        {
                            //Making sure we can received really big message bodies (this is for DataSet and DataTables usually)
                            MaxReceivedMessageSize = MaxReceiveBufferSize,
                            HostNameComparisonMode = HostNameComparisonMode.WeakWildcard
                        };

                try
                {
                    // First attempt queries the address as a metadata exchange endpoint.
                    return GetMetadataImporter(webServiceUri, transport);
                }
                catch (Exception)
                {
                    //Some endpoints need a direct redirect to the ?wsdl
                    string newWebServiceUri = webServiceUri;
                    // Ordinal, case-insensitive check so a URI already ending in ?wsdl is not
                    // given a second suffix.
                    if (!webServiceUri.EndsWith("?wsdl", StringComparison.InvariantCultureIgnoreCase))
                    {
                        newWebServiceUri += "?wsdl";
                    }

                    // Fallback for endpoints that do not answer WS-MetadataExchange: fetch the
                    // WSDL by plain HTTP GET using the same transport. Any exception from the
                    // first attempt leads here, and a failure here propagates to the caller.
                    return GetMetadataImporter(newWebServiceUri, transport, true);
                }
            }
            if (uri.Scheme == "net.tcp")
            {
                var transport = new TcpTransportBindingElement
                {
                    //Making sure we can received really big message bodies (this is for DataSet and DataTables usually)
                    MaxReceivedMessageSize = MaxReceiveBufferSize,
                };
                return GetMetadataImporter(webServiceUri, transport);
            }
            if (uri.Scheme == "net.pipe")
            {
                var transport = new NamedPipeTransportBindingElement
                {
                    //Making sure we can received really big message bodies (this is for DataSet and DataTables usually)
                    MaxReceivedMessageSize = MaxReceiveBufferSize,
                };
                return GetMetadataImporter(webServiceUri, transport);
            }

            // Schemes other than http, https, net.tcp and net.pipe produce no importer.
            return null;
        }

    }
}
