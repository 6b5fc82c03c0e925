/*
 * Pairs a Channel with a ZipFile, both fixed at construction because their setters are private.
 */
using System;

using Alrora.Core;
using Alrora.Share.Entity;
using Ionic.Zip;

namespace Alrora.Integrator.ChannelRunner
{
	internal class LoadChannelContext
	{
		/// <summary>
		/// ThreadStatic gives each thread its own copy of this field, null until that thread
		/// assigns it.
		/// </summary>
		[ThreadStatic]
		public static LoadChannelContext Singleton;

		private Channel _channel;
		internal Channel Channel
		{
			get { return _channel; }
			private set { _channel = value; }
		}


		private ZipFile _zipFile;
		internal ZipFile ZipFile
		{
			get { return _zipFile; }
			private set { _zipFile = value; }
		}

		public LoadChannelContext(Channel channel, ZipFile zipFile)
		{
			Channel = channel;
			ZipFile = zipFile;
		}
	}
}
