using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Alrora.Core;
using Alrora.Integrator.Entity;
using Alrora.Share;
using Alrora.Share.Logger;
using Ionic.Zip;

namespace Alrora.Integrator.ChannelRunner
{
	/// <summary>
	/// Keeps the channels of the channel runner as state files (one "{key}.eldetor.state" per
	/// channel, the channel entity with its configuration) and builds the running channel from the
	/// exported channel bytes of a state file.
	/// </summary>
	internal class ChannelLoader
	{
		private const string StateFileExtension = ".eldetor.state";

		private const string DeletedFileExtension = ".eldetor.deleted";

		private static readonly ILogger logger = LogManager.GetLogger( "ChannelLoader" );

		private static readonly Lazy<ChannelLoader> _instance = new Lazy<ChannelLoader>( () => new ChannelLoader() );

		private readonly object _sync = new object();

		/// <summary>
		/// The channel loader of this process.
		/// </summary>
		public static ChannelLoader Instance
		{
			get { return _instance.Value; }
		}

		/// <summary>
		/// The folder of the channel state files.
		/// </summary>
		public static string ChannelDirectory
		{
			get { return Path.Combine( AssemblyResolver.RootDirectory, "Channels" ); }
		}

		/// <summary>
		/// Reads a channel state file.
		/// </summary>
		/// <param name="path">Full path of the state file.</param>
		public Channel LoadStateFile( string path )
		{
			lock(_sync)
				return Serialization.Deserialize<Channel>( File.ReadAllText( path, Encoding.UTF8 ) );
		}

		/// <summary>
		/// Builds the message channel from the channel bytes of the channel's state file: the plug-in
		/// assemblies in the export are cached, the channel and its devices are read with the
		/// export's import code and the devices' plug-in assemblies are loaded.
		/// </summary>
		/// <param name="channelKey">Key of the channel.</param>
		public MessageChannel LoadChannel( Guid channelKey )
		{
			Channel state = LoadStateFile( GetStateFilePath( channelKey ) );
			if(state.ChannelConfiguration == null || state.ChannelConfiguration.ChannelBytes == null)
				throw new Exception( string.Format( "The channel {0} ({1}) has no configuration.", state.ChannelName, channelKey ) );

			// The import code reads assemblies from a file...
			string exportFile = Path.Combine( AssemblyResolver.TempDirectory, channelKey.ToString( "N" ) + ".eldetor" );
			File.WriteAllBytes( exportFile, state.ChannelConfiguration.ChannelBytes );
			try
			{
				ImportExport.ImportDeviceAssemblies( files => logger.DebugFormat( "Cached {0} plug-in assemblies of channel {1}", files.Count, state.ChannelName ), exportFile, null );

				using(ZipFile zipFile = ZipFile.Read( exportFile ))
				{
					ZipEntry channelEntry = zipFile.Entries.FirstOrDefault( e => e.FileName.EndsWith( ".cgmz", StringComparison.InvariantCultureIgnoreCase ) );
					if(channelEntry == null)
						throw new Exception( string.Format( "The configuration of channel {0} ({1}) holds no channel.", state.ChannelName, channelKey ) );

					StringBuilder errors = null;
					Alrora.Share.Entity.Channel channel = ImportExport.ExtractChannelFromFile( ref errors, zipFile, channelEntry.FileName, null );
					channel.ChannelKey = channelKey;
					if(!string.IsNullOrWhiteSpace( state.ChannelName ))
						channel.Name = state.ChannelName;

					foreach(var device in channel.Devices.Where( d => !string.IsNullOrEmpty( d.Plugin.AssemblyNameString ) ))
					{
						if(AssemblyResolver.LoadAssembly( new AssemblyName( device.Plugin.AssemblyNameString ), true ) == null)
							logger.ErrorFormat( 5746, "The plug-in assembly {0} of device {1} could not be loaded.", device.Plugin.AssemblyNameString, device.Plugin.PluginClassName );
					}

					LoadChannelContext.Singleton = new LoadChannelContext( channel, zipFile );
					try
					{
						MessageChannel messageChannel = new MessageChannel( channel );
						messageChannel.UpdateChannel( channel );
						return messageChannel;
					}
					finally
					{
						LoadChannelContext.Singleton = null;
					}
				}
			}
			finally
			{
				try { File.Delete( exportFile ); }
				catch { }
			}
		}

		/// <summary>
		/// Writes the channel's state file. A channel without configuration keeps the configuration
		/// of its existing state file; a deleted channel's state file is renamed so it is no longer
		/// loaded.
		/// </summary>
		/// <param name="channel">The channel entity.</param>
		public void UpdateChannelFile( Channel channel )
		{
			lock(_sync)
			{
				Directory.CreateDirectory( ChannelDirectory );
				string path = GetStateFilePath( channel.ChannelKey );

				if(channel.IsDeleted)
				{
					if(File.Exists( path ))
					{
						string deletedPath = Path.ChangeExtension( Path.ChangeExtension( path, null ), null ) + DeletedFileExtension;
						File.Delete( deletedPath );
						File.Move( path, deletedPath );
					}
					return;
				}

				Channel state = channel.GetChannelWithoutConfig();
				state.ChannelConfiguration = channel.ChannelConfiguration;
				if(state.ChannelConfiguration == null && File.Exists( path ))
					state.ChannelConfiguration = Serialization.Deserialize<Channel>( File.ReadAllText( path, Encoding.UTF8 ) ).ChannelConfiguration;

				string temp = path + ".temp";
				File.WriteAllText( temp, Serialization.Serialize( state, true ), Encoding.UTF8 );
				File.Delete( path );
				File.Move( temp, path );
			}
		}

		/// <summary>
		/// The state file of a channel.
		/// </summary>
		private static string GetStateFilePath( Guid channelKey )
		{
			return Path.Combine( ChannelDirectory, channelKey.ToString( "N" ) + StateFileExtension );
		}
	}
}
