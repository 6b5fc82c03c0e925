/*
 * Serves as the remote agent's WCF endpoint, answering calls either locally or by forwarding them
 * to the channel runner proxy held by the shared RemoteAgentServiceHost. Forwarded calls check
 * that proxy first and throw when it is null, and local calls run on the thread pool. Process
 * restarts launch helper executables found beside this assembly and collect failures as text. The
 * same instance is also installed as a WCF error handler, so exceptions from these operations
 * become faults carrying the full exception chain.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Integrator.Common;
using Alrora.Integrator.Configuration;
using NLog;


namespace Alrora.Integrator
{
    /// <summary>
    /// Callbacks are dispatched without the caller's synchronization context and may run
    /// concurrently; the only instance state is the read-only host reference.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Integrator : IRemoteAgent, IEndpointBehavior, IErrorHandler
    {
        /// <summary>
        /// Read on every call rather than cached, so a proxy that the host reconnects is picked up
        /// without rebuilding this object.
        /// </summary>
        private readonly RemoteAgentServiceHost remoteAgentHost;
        private static readonly Logger logger = LogManager.GetLogger("Alrora.Integrator");

        public Integrator(RemoteAgentServiceHost remoteAgentHost)
        {
            this.remoteAgentHost = remoteAgentHost;
        }

        /// <summary>
        /// Runs on the thread pool and returns a new response without reading the request, as
        /// GetSystemInformationAsync below does.
        /// </summary>
        public Task<UpdateSoftwareResponse> UpdateSoftwareAsync(UpdateSoftwareRequest request)
        {
            return Task.Run(() => new UpdateSoftwareResponse());
        }

        public Task<GetSystemInformationResponse> GetSystemInformationAsync(GetSystemInformationRequest request)
        {
            return Task.Run(() => new GetSystemInformationResponse());
        }

        public Task<QueueMessageResponse> QueueMessageAsync(QueueMessageRequest request)
        {
            // The check runs before any task is created, so a disconnected proxy throws straight
            // out of the call instead of returning a faulted task; ProvideFault then turns it into
            // a fault for the caller.
            if (remoteAgentHost.ChannelRunnerProxy == null)
            {
                throw new Exception("The channel runner process is disconnected.");
            }
            return remoteAgentHost.ChannelRunnerProxy.QueueMessageToRemoteAsync(request);
        }

        public Task<SaveChannelResponse> SaveChannelToRemoteAsync(SaveChannelRequest request)
        {
            if (remoteAgentHost.ChannelRunnerProxy == null)
            {
                throw new Exception("The channel runner process is disconnected.");
            }
            return remoteAgentHost.ChannelRunnerProxy.SaveChannelToRemoteAsync(request);
        }

        public Task<RestartProcessResponse> RestartProcessAsync(RestartProcessRequest request)
        {
            return Task.Run(
                () =>
                {
                    StringBuilder errors = new StringBuilder();
                    // Each flag is tested on its own, so one request can restart several
                    // processes; for example ChannelRunner | Integrator stops and starts the
                    // channel runner, then asks for the integrator restart and skips the updater.
                    if ((request.RestartProcessType & RestartProcessType.ChannelRunner) == RestartProcessType.ChannelRunner)
                    {
                        RestartRemoteAgentProcess("Alrora.ChannelRunner.exe", "-stop", errors);
                        Thread.Sleep(2000);
                        RestartRemoteAgentProcess("Alrora.ChannelRunner.exe", "-start", errors);
                    }

                    if ((request.RestartProcessType & RestartProcessType.Updater) == RestartProcessType.Updater)
                    {
                        // The updater is looked for in an Updater subfolder beside this assembly,
                        // not in the same folder.
                        string path = Path.Combine("Updater", "Alrora.Updater.exe");
                        RestartRemoteAgentProcess(path, "-stop", errors);
                        Thread.Sleep(2000);
                        RestartRemoteAgentProcess(path, "-start", errors);
                    }
                    // Runs last, after the other restarts have finished, since it targets this
                    // host's own executable.
                    if ((request.RestartProcessType & RestartProcessType.Integrator) == RestartProcessType.Integrator)
                    {
                        RestartRemoteAgentProcess("Alrora.Integrator.exe", "-restart", errors);
                    }
                    // Errors holds one line per failed launch, or is empty when no launch threw;
                    // exit codes are not reported.
                    return new RestartProcessResponse { Errors = errors.ToString() };
                });
        }

        /// <summary>
        /// Resolves app against the directory of the executing assembly, starts it with args and
        /// blocks until it exits, returning its exit code or -1 when starting fails. A missing file
        /// throws instead of being recorded in errors, so it ends the surrounding task before later
        /// restarts run.
        /// </summary>
        private int RestartRemoteAgentProcess(string app, string args, StringBuilder errors)
        {
            var executable = Assembly.GetExecutingAssembly().Location;
            var fullPathToApp = Path.Combine(Path.GetDirectoryName(executable), app);
            if (!File.Exists(fullPathToApp))
            {
                throw new Exception(String.Format("Could not locate application path {0}", fullPathToApp));
            }
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = fullPathToApp,
                    Arguments = args,
                };
                Process p = Process.Start(startInfo);
                p.WaitForExit();
                return p.ExitCode;
            }
            catch (Exception ex)
            {
                // The trailing newline keeps several failures on separate lines.
                errors.AppendFormat("Error executing {0} {1}. {2}\n", app, args, ex.GetExceptionChain());
                return -1;
            }
        }

        public InvokeMethodOnRemoteResponse InvokeMethod(InvokeMethodOnRemoteRequest onRemoteRequest)
        {
            if (remoteAgentHost.ChannelRunnerProxy == null)
            {
                throw new Exception("The channel runner process is disconnected.");
            }
            return remoteAgentHost.ChannelRunnerProxy.InvokeMethodOnRemote(onRemoteRequest);
        }

        public Task<InvokeMethodOnRemoteResponse> InvokeAsyncMethod(InvokeMethodOnRemoteRequest onRemoteRequest)
        {
            if (remoteAgentHost.ChannelRunnerProxy == null)
            {
                throw new Exception("The channel runner process is disconnected.");
            }
            return remoteAgentHost.ChannelRunnerProxy.InvokeAsyncMethodOnRemote(onRemoteRequest);
        }

        /// <summary>
        /// Stores the hub address the hub sends; the connection uses it from the next start.
        /// </summary>
        public Task<UpdateRemoteAgentEndpointResponse> UpdateRemoteAgentEndpointAsync(UpdateRemoteAgentEndpointRequest request)
        {
            return Task.Run(() =>
            {
                var configuration = remoteAgentHost.Configuration;
                RemoteAgentConfiguration.SaveRemoteAgentConfiguration(new RemoteAgentConfiguration(configuration.InstallationKey,
                    configuration.HubKey, configuration.SiteName, request.NewUri.ToString().TrimEnd('/'), configuration.HubSecurityType));
                logger.Info("Hub endpoint changed to {0}", request.NewUri);
                return new UpdateRemoteAgentEndpointResponse();
            });
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // The fault reason carries the whole exception chain, so the caller sees inner
            // exceptions too, not just the top message.
            var chainString = error.GetExceptionChain();
            var ex = new FaultException(chainString);
            var messageFault = ex.CreateMessageFault();
            fault = Message.CreateMessage(version, messageFault, ex.Action);
            logger.Debug("Integrator Service exception. '{0}'", chainString);
        }

        public bool HandleError(Exception error)
        {
            return true; // from http://msdn.microsoft.com/en-us/library/ms751518(v=vs.110).aspx true to verify the error has been handled and no further processing is required.
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            return;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
            return;
        }

        /// <summary>
        /// Matches the service behavior signature; when called, it registers this instance as error
        /// handler on every channel dispatcher of the host.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            return;
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Registers this instance on the callback dispatcher, so exceptions thrown by the
            // callback operations above reach ProvideFault and HandleError.
            clientRuntime.CallbackDispatchRuntime.ChannelDispatcher.ErrorHandlers.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            return;
        }

        public void Validate(ServiceEndpoint endpoint)
        {
            return;
        }
    }
}
