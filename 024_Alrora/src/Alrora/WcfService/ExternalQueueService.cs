/*
 * Accepts queued messages from remote callers over WCF, either encrypted per queue or in plain
 * form, turns them into queue entities and hands each to the repository for the queue's device
 * key. For encrypted messages, an RSA private key taken from the queue device's certificate is
 * cached per queue and unwraps a blob holding an AES key and IV, which then decrypts the message
 * body. Each call records the caller's session and source URI under its queue, and the set of
 * connected sessions is rendered as that queue device's display status, refreshed when a session
 * is added or its channel faults or closes. The class also registers itself as the error handler
 * on every channel dispatcher, so failures reach clients as fault messages and are logged.
 */
using Alrora.Core;
using Alrora.DataLayer;
using Alrora.Queue;
using Alrora.Queue.Entity;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Alrora.Share.ServiceInterface;
using Alrora.SystemDevice.QueueDevice;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;

namespace Alrora.WcfService
{
    /// <summary>
    /// One instance serves all calls at once, so the shared dictionaries are concurrent and each
    /// inner client dictionary is locked on every access.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, MaxItemsInObjectGraph = Int32.MaxValue)]
    public class ExternalQueueService : IExternalQueue, IServiceBehavior, IErrorHandler
    {
        private static readonly ILogger _logger = LogManager.GetLogger("External");
        /// <summary>
        /// Queue key to a map of session id to the source URI recorded for that session; the inner
        /// Dictionary is not thread-safe, which is why it is always locked.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Dictionary<string, string>> _clients;
        /// <summary>
        /// Cached RSA providers per queue key; an entry is dropped when decryption fails, so the
        /// next call reloads the key from the device configuration.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, System.Security.Cryptography.RSACryptoServiceProvider> _privateKeyCacheDict = new ConcurrentDictionary<Guid, System.Security.Cryptography.RSACryptoServiceProvider>();
        private readonly Alrora.Core.IDeviceStatusProvider _deviceStatusProvider;
        private Uri _endpoint;

        public ExternalQueueService()
        {
            _clients = new ConcurrentDictionary<Guid, Dictionary<string, string>>();
            _deviceStatusProvider = ServiceProvider.GetInstance<Alrora.Core.IDeviceStatusProvider>();
        }

        public Uri Endpoint { get => this._endpoint; set => this._endpoint = value; }

        public async Task ExternalQueueMessageAsync(ExternalMessage message)
        {
            System.Security.Cryptography.RSACryptoServiceProvider privateKeyCrypto;

            // Two concurrent first calls can both load a key; TryAdd keeps the first, and the
            // other call still uses the instance it loaded.
            if (!_privateKeyCacheDict.TryGetValue(message.QueueKey, out privateKeyCrypto))
            {
                privateKeyCrypto = GetPrivateKey(message.QueueKey);
                _privateKeyCacheDict.TryAdd(message.QueueKey, privateKeyCrypto);
            }

            byte[] keyArray;
            try
            {
                // The cached provider is shared across concurrent calls, so decryption is
                // serialized on it; the true argument selects OAEP padding.
                lock (privateKeyCrypto)
                {
                    keyArray = privateKeyCrypto.Decrypt(message.PublicKey, true);
                }
            }
            catch
            {
                // Evicting the cached key on any failure lets a replaced certificate take effect
                // on the next call; the exception is rethrown and reaches ProvideFault.
                _privateKeyCacheDict.TryRemove(message.QueueKey, out privateKeyCrypto);
                throw;
            }

            byte[] aesKey = new byte[32]; //Must be 128, 192 or 256 bits (32 bytes)
            byte[] iv = new byte[16]; //Must always be 128 bits (16 bytes)
            // The decrypted blob is laid out as key then IV: for a 48-byte blob, bytes 0 to 31
            // become the AES key and bytes 32 to 47 the IV; fewer than 48 bytes makes BlockCopy
            // throw.
            Buffer.BlockCopy(keyArray, 0, aesKey, 0, 32);
            Buffer.BlockCopy(keyArray, 32, iv, 0, 16);

            var item = Serialization.Deserialize<Alrora.Queue.Entity.Message>(Encryption.SymmetricDecrypt(message.Message, aesKey, iv));
            // Identifiers arriving from the sender are reset and the type forced to Queued, so the
            // received values do not carry over into the queue.
            item.MessageId = item.MessageDataId = 0;
            item.QueueType = QueueType.Queued;
            var op = OperationContext.Current;

            // The entity's string SourceUri falls back to the caller's address; this string is
            // what AddClient records for the status display.
            if (String.IsNullOrEmpty(item.SourceUri))
                item.SourceUri = WcfHelpers.GetCallerUri(op);

            var repository = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(message.QueueKey);
            var ctx = new MessageContext(null, item);
            ctx.UpdateMessageContextFromEntity(item);
            // The context's Uri prefers the envelope's SourceUri over the caller address; an
            // unparsable caller address leaves ctx.SourceUri unchanged.
            if (!String.IsNullOrEmpty(message.SourceUri))
            {
                ctx.SourceUri = new Uri(message.SourceUri, UriKind.RelativeOrAbsolute);
            }
            else
            {
                var callerUri = WcfHelpers.GetCallerUri(op);
                if (!String.IsNullOrEmpty(callerUri))
                {
                    try
                    {
                        ctx.SourceUri = new Uri(callerUri, UriKind.RelativeOrAbsolute);
                    }
                    catch
                    {
                        // do nothing : invalid SourceUri
                    }
                }
            }

            // The client is registered before queueing, so the status shows the caller even if
            // QueueMessageAsync then fails.
            AddClient(message.QueueKey, op, item.SourceUri);
            await repository.QueueMessageAsync(ctx, message.QueueKey);
        }

        /// <summary>
        /// Plain-text path for callers that pass their own OperationContext; any message carrying
        /// an encrypted key is rejected rather than decrypted.
        /// </summary>
        public async Task InternalQueueMessageAsync(ExternalMessage message, OperationContext opContext)
        {
            if (message.PublicKey != null)
            {
                throw new Exception("Encryption is not supported. Please, use ExternalQueueMessage.");
            }

            var item = Serialization.Deserialize<Alrora.Queue.Entity.Message>(message.Message);
            item.MessageId = item.MessageDataId = 0;
            item.QueueType = QueueType.Queued;
            if (String.IsNullOrEmpty(item.SourceUri))
                item.SourceUri = WcfHelpers.GetCallerUri(opContext);

            var repository = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(message.QueueKey);
            // Keywords are read from the entity before the context is built and set on it after
            // UpdateMessageContextFromEntity, so the context ends with the entity's keywords.
            var keywords = item.Keywords;
            var ctx = new MessageContext(null, item);
            ctx.UpdateMessageContextFromEntity(item);
            ctx.Keywords.Set(keywords);
            AddClient(message.QueueKey, opContext, item.SourceUri);

            await repository.QueueMessageAsync(ctx, message.QueueKey);
        }

        /// <summary>
        /// Checks run in order: the device must exist and be a live queue device, external queuing
        /// must be enabled, and a certificate must be configured; each failure throws.
        /// </summary>
        private System.Security.Cryptography.RSACryptoServiceProvider GetPrivateKey(Guid queueKey)
        {
            var dev = ChannelMethods.Instance.GetDevice(queueKey);
            if (dev == null || dev.IsDeleted || dev.Channel.IsDeleted || !dev.IsQueueDevice)
            {
                throw new QueueDeviceNotFoundException(queueKey);
            }

            QueueDeviceConfigurationFactory queueDeviceConfigurationFactory = new QueueDeviceConfigurationFactory();
            queueDeviceConfigurationFactory.Load(dev.Configuration);

            if (!queueDeviceConfigurationFactory.Configuration.IsExternalQueuingEnabled)
            {
                throw new Exception(String.Format("Attempting to access {0} from an unauthorized machine.", queueKey));
            }
            if (queueDeviceConfigurationFactory.Configuration.SslCertificate == null)
            {
                throw new Exception(String.Format("External private key not found (queue {0})", queueKey));
            }
            // The cast requires the certificate's private key to be an RSACryptoServiceProvider;
            // any other key type throws InvalidCastException here.
            return (System.Security.Cryptography.RSACryptoServiceProvider)queueDeviceConfigurationFactory.Configuration.SslCertificate.PrivateKey;
        }

        private void AddClient(Guid queueKey, OperationContext opContext, string sourceUri)
        {
            string sessionId = opContext.SessionId;
            // Without a session nothing is tracked, and because this return precedes the try
            // block, the status is not refreshed either.
            if (sessionId == null) return;

            try
            {
                Dictionary<string, string> clientDict;
                if (!_clients.TryGetValue(queueKey, out clientDict))
                {
                    clientDict = new Dictionary<string, string>();
                    // If another thread added the queue's dictionary first, this call returns
                    // without recording the session; the finally block still refreshes the status.
                    if (!_clients.TryAdd(queueKey, clientDict))
                    {
                        return;
                    }
                }

                lock (clientDict)
                {
                    // One entry per session: later calls on the same session keep the first source
                    // URI and attach no further channel handlers.
                    if (clientDict.ContainsKey(sessionId))
                    {
                        return;
                    }

                    clientDict.Add(sessionId, sourceUri);
                }

                // Handlers are attached only when the session is first added, so the session is
                // removed when its channel faults or closes.
                opContext.Channel.Faulted += delegate { RemoveClient(queueKey, sessionId); };
                opContext.Channel.Closed += delegate { RemoveClient(queueKey, sessionId); };
            }
            catch
            {
                // On failure the entry is undone, so no session stays listed without handlers to
                // remove it.
                Dictionary<string, string> clientDict;
                if (_clients.TryGetValue(queueKey, out clientDict))
                {
                    lock (clientDict)
                    {
                        clientDict.Remove(sessionId);
                    }
                }
            }
            finally
            {
                // Runs on every path past the session check, including the early returns inside
                // the try block.
                UpdateDeviceStatus(queueKey);
            }
        }

        /// <summary>
        /// Called from channel Faulted and Closed events; all exceptions are swallowed so nothing
        /// propagates out of the event.
        /// </summary>
        private void RemoveClient(Guid queueKey, string clientId)
        {
            try
            {
                Dictionary<string, string> clientDict;
                if (!_clients.TryGetValue(queueKey, out clientDict))
                {
                    return;
                }

                lock (clientDict)
                {
                    if (clientDict.ContainsKey(clientId))
                    {
                        clientDict.Remove(clientId);
                    }
                }
                UpdateDeviceStatus(queueKey);
            }
            catch
            {
            }
        }

        private void UpdateDeviceStatus(Guid queueKey)
        {
            try
            {
                if (!_clients.TryGetValue(queueKey, out Dictionary<string, string> clientDict))
                {
                    return;
                }

                StringBuilder sb = new StringBuilder();
                List<string> values;
                lock (clientDict)
                {
                    values = new List<string>(clientDict.Values);
                }
                foreach (var el in values)
                {
                    try
                    {
                        // If Endpoint is null, every append throws and is skipped, so the status
                        // text ends up empty.
                        sb.AppendFormat(
                            "IP: {0}\r\nTarget address: {1} port {2}\r\n",
                            el, this.Endpoint.Host, this.Endpoint.Port);
                    }
                    catch
                    {
                    }
                }

                var dispatcherStatus = new RealtimeDeviceDisplayStatus();
                // The trailing line break is trimmed, and the colour is light green even when no
                // clients remain.
                dispatcherStatus.Set(sb.ToString().Trim(), Colors.LightGreen);

                _deviceStatusProvider.SetStatus(queueKey, dispatcherStatus);
            }
            catch
            {
            }
        }

        public void ProvideFault(Exception error, MessageVersion version, ref System.ServiceModel.Channels.Message fault)
        {
            // The whole exception chain becomes the fault reason, so the client receives the full
            // error text, which is also logged as a warning.
            var errorMessage = error.GetExceptionChain();

            FaultException fe = new FaultException(errorMessage);
            MessageFault mf = fe.CreateMessageFault();
            fault = System.ServiceModel.Channels.Message.CreateMessage(version, mf, fe.Action);
            _logger.WarnFormat(5540, "ServiceHost: \"{0}\"", errorMessage);
        }

        public bool HandleError(Exception error)
        {
            // Returning false leaves WCF's default handling in place; reporting is done only in
            // ProvideFault.
            return false;
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                ChannelDispatcher channelDispatcher = (ChannelDispatcher)channelDispatcherBase;
                // Registering this instance on each dispatcher routes every unhandled service
                // exception through ProvideFault and HandleError.
                channelDispatcher.ErrorHandlers.Add(this);
            }
        }
    }
}
