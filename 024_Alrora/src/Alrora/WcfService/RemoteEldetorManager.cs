/*
 * Keeps a registry of remote clients keyed by instance Guid, held in memory and saved as JSON in
 * remoteCxns.json in the working directory. Initialize loads that file. RegisterOrUpdate creates
 * or refreshes an entry from the caller's endpoint, certificate and request, stores the operation
 * context, then rewrites the file. Later calls find an entry either by Guid or through the
 * instance key in the "Access"/"proxy" message header. Statistics and backup uploads must match a
 * registered entry, and their failures are logged rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.IO;
using Alrora.Share;
using Alrora.Share.Logger;
using Alrora.Core;

namespace Alrora.WcfService
{
	public static class RemoteEldetorManager
	{
		public static readonly Logger Logger = LogManager.GetLogger("WcfService");
		private static readonly ConcurrentDictionary<Guid, RemoteEldetor> _remoteEldetorDictionary = new ConcurrentDictionary<Guid, RemoteEldetor>();
		private static readonly object LockObject = new object();

		public static void Initialize()
		{
			Load();
		}

		public static List<RemoteEldetor> GetRemoteCxns()
		{
			return _remoteEldetorDictionary.Select(p => p.Value).ToList();
		}

		public static ConcurrentDictionary<Guid, RemoteEldetor> RemoteCxns { get { return _remoteEldetorDictionary; } }

		public static RemoteAlroraRegisterResponse RegisterOrUpdate(RemoteAlroraRegisterRequest request,
			OperationContext context)
		{
			// Reads the caller address from OperationContext.Current, not from the context
			// argument.
			var endpoint = ((RemoteEndpointMessageProperty) OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name]).Address;
			// Requires the first claim set to be an X509 certificate claim set, or the cast
			// throws.
			var certificate = ((System.IdentityModel.Claims.X509CertificateClaimSet)OperationContext.Current.ServiceSecurityContext.AuthorizationContext.ClaimSets[0]).X509Certificate;

			RemoteEldetor remoteEldetor;
			// An unknown key gets a new entry whose client name is "Undefined" until UpdateFrom
			// supplies one.
			if (!_remoteEldetorDictionary.TryGetValue(request.InstanceKey, out remoteEldetor))
			{
				remoteEldetor = new RemoteEldetor()
				{
					ClientName = "Undefined",
					Description = string.Format("Client Alrora: '{0}' key: '{1}' is connected", endpoint, request.InstanceKey),
					InstanceKey = request.InstanceKey
				};
				_remoteEldetorDictionary.TryAdd(request.InstanceKey, remoteEldetor);
				Logger.DebugFormat("Client Alrora '{0}' key: '{1}' is connected", endpoint, request.InstanceKey);
			}
			// Refreshed in UTC on every registration call, new or repeated.
			remoteEldetor.Heartbeat = DateTime.UtcNow;


			// These checks amount to overwriting each field with the latest caller value whenever
			// it differs.
			if (string.IsNullOrWhiteSpace(remoteEldetor.Endpoint) || remoteEldetor.Endpoint != endpoint)
				remoteEldetor.Endpoint = endpoint;
			if (string.IsNullOrWhiteSpace(remoteEldetor.MachineName) || remoteEldetor.MachineName != request.MachineName)
				remoteEldetor.MachineName = request.MachineName;
			if (remoteEldetor.Thumbprint != certificate.Thumbprint)
				remoteEldetor.Thumbprint = certificate.Thumbprint;
			remoteEldetor.Version = request.Version;
			// Kept so GetCallBack can later open the duplex callback channel to this client.
			remoteEldetor.OperationContext = context;
			// The whole file is rewritten on each registration.
			Save();
			return new RemoteAlroraRegisterResponse();
		}

		public static RemoteAlroraUnregisterResponse Unregister(RemoteAlroraUnregisterRequest request)
		{
			RemoteEldetor remoteEldetor;
			if(!_remoteEldetorDictionary.TryGetValue(request.InstanceKey, out remoteEldetor))
				return new RemoteAlroraUnregisterResponse();
			// Removal changes memory only; the file keeps the entry until the next Save.
			_remoteEldetorDictionary.TryRemove(request.InstanceKey, out remoteEldetor);
			return new RemoteAlroraUnregisterResponse();
		}

		public static IChannelService GetCallBack(OperationContext context)
		{
			var remoteEldetor = GetRemoteEldetor(context);
			// Needs the caller to send the proxy header and to be registered already.
			return remoteEldetor.OperationContext.GetCallbackChannel<IChannelService>();
		}

		public static RemoteEldetor GetRemoteEldetor(OperationContext context)
		{
			return GetRemoteEldetor(GetProxyHeader(context).InstanceKey);
		}

		public static RemoteEldetor GetRemoteEldetor(Guid instanceKey)
		{
			RemoteEldetor remoteEldetor;
			if(!_remoteEldetorDictionary.TryGetValue(instanceKey, out remoteEldetor))
				return null;
			return remoteEldetor;
		}

		private static ProxyHeader GetProxyHeader(OperationContext context)
		{
			// FindHeader returns -1 when no header with name "Access" and namespace "proxy" is
			// present.
			if(context.IncomingMessageHeaders.FindHeader("Access", "proxy") <= -1)
				return null;
			return context.IncomingMessageHeaders.GetHeader<ProxyHeader>("Access", "proxy");
		}

		public static bool HasHeader(OperationContext context)
		{
			return GetProxyHeader(context) != null;
		}

		private static void Load()
		{
			if (!File.Exists("remoteCxns.json"))
				return;
			// For duplicate keys in the file, TryAdd keeps the first entry.
			File.ReadAllText("remoteCxns.json").Deserialize<List<RemoteEldetor>>().ForEach(p => _remoteEldetorDictionary.TryAdd(p.InstanceKey, p));
		}
		private static void Save()
		{
			// The lock keeps concurrent saves from writing the file at the same time.
			lock (LockObject)
				File.WriteAllText("remoteCxns.json", _remoteEldetorDictionary.Select(p => p.Value).ToList().Serialize(true));
		}

		/// <summary>
		/// Only copies into entries that are already registered; unknown keys are skipped and
		/// nothing is saved.
		/// </summary>
		public static void Update(List<RemoteEldetor> remoteCxns)
		{
			foreach(var remoteEldetor in remoteCxns)
			{
				RemoteEldetor internalRemoteEldetor;
				if(!_remoteEldetorDictionary.TryGetValue(remoteEldetor.InstanceKey, out internalRemoteEldetor))
					continue;
				internalRemoteEldetor.UpdateFrom(remoteEldetor);
			}
		}

		public static void UpdateStatistics(Guid instanceKey, byte[] opStatusBytes)
		{
			try
			{
				RemoteEldetor remoteEldetor;
				if(!_remoteEldetorDictionary.TryGetValue(instanceKey, out remoteEldetor))
					throw new Exception(string.Format("Client Alrora: '{0}' Does Not Exist", instanceKey));
				remoteEldetor.UpdateStatistics(opStatusBytes);

				// Stats are pushed only while exactly one client is registered.
				if(_remoteEldetorDictionary.Count == 1)
					ClientCallbackManager.PushStatsToConnectedClients(null);
			}
			catch(Exception ex)
			{
				// Any exception, including an unknown key, is logged under event 5668 and
				// swallowed.
				Logger.WarnFormat(5668, "Problem Updating Statistics for Alrora Client.  Error: {0}", ex.GetExceptionChain(false));
			}
			
		}

		public static void AddBackup(Guid instanceKey, byte[] backupBytes)
		{
			try
			{
				RemoteEldetor remoteEldetor;
				if(!_remoteEldetorDictionary.TryGetValue(instanceKey, out remoteEldetor))
					throw new Exception(string.Format("Client Alrora: '{0}' Does Not Exist", instanceKey));
				
				var backupDir = AssemblyResolver.BackupDirectory;
				Directory.CreateDirectory(backupDir);
				// The folder name is the key in "B" format (with braces), a dash and the client
				// name, e.g. "{…}-Undefined" for a client that was never renamed.
				var eldetorBackupDir = Path.Combine(backupDir, remoteEldetor.InstanceKey.ToString("B") + "-" + remoteEldetor.ClientName);
				Directory.CreateDirectory(eldetorBackupDir);
				// A per-client lock keeps two uploads for the same client from writing at once.
				// Names only resolve to the second, so an upload in the same second overwrites the
				// earlier one.
				var lockObject = remoteEldetor.LockObject;
				lock (lockObject)
					File.WriteAllBytes(Path.Combine(eldetorBackupDir, DateTime.UtcNow.ToString("yyyyMMddHHmmss") + ".xml"), backupBytes);
				// Set only after the file write succeeds.
				remoteEldetor.LastBackupDateTime = DateTime.UtcNow;
			}
			catch(Exception ex)
			{
				Logger.WarnFormat(5631, "Problem Updating Statistics for Alrora Client.  Error: {0}", ex.GetExceptionChain(false));
			}
		}
	}
}
