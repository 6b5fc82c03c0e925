using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Alrora.Integrator.ChannelRunner
{
    public class MongoProcessManager
    {
        private static readonly ILogger logger = LogManager.GetLogger("ChannelRunner.MongoProcessManager");
        private readonly BsonDocument ping = new BsonDocument("ping", 1);
        private Process mongoProcess;
        private readonly MongoClient mongoClient;
        private readonly ProcessStartInfo mongoStartInfo;
        private readonly DirectoryInfo mongoLogDirectory;
        private readonly FileInfo mongoLogFile;

        public MongoProcessManager(string logDirectory)
        {
            this.mongoLogDirectory = new DirectoryInfo(logDirectory);
            this.mongoLogFile = new System.IO.FileInfo(Path.Combine(logDirectory, "mongo.log"));

            MongoClientSettings settings = new MongoClientSettings { Server = new MongoServerAddress("localhost", 27200), ConnectionMode = ConnectionMode.Automatic, ConnectTimeout = TimeSpan.FromSeconds(2) };
            this.mongoClient = new MongoClient(settings);

            var assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var mongoExe = Path.Combine(assemblyDir, "Mongod.exe");

            //if not deployed by integrator, maybe a dev name looking for mongo
            if (!File.Exists(mongoExe))
            {
                mongoExe = @"c:\Program Files\MongoDB\Server\3.0\bin\mongod.exe";
            }

            // Only the deployed copy and this fixed install path are tried. If neither exists,
            // construction fails.
            if (!File.Exists(mongoExe))
            {
                throw new Exception("Could not locate mongod.exe");
            }

            var mongoData = Path.Combine(AssemblyResolver.RootDirectory, "Mongo");
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(mongoData);

            var mongoConfig = Path.Combine(assemblyDir, "mongo.config");

            this.mongoStartInfo = new ProcessStartInfo
            {
                FileName = mongoExe,
                Arguments = String.Format("--config=\"{0}\"", mongoConfig),
                UseShellExecute = false,
                CreateNoWindow = true,
            };
        }

        /// <summary>
        /// The MongoDB server process.
        /// </summary>
        public Process Process
        {
            get
            {
                return mongoProcess;
            }
        }

        public async Task StopMongoAsync()
        {
            try
            {
                await this.RunAdminCommandAsync("shutdown", 1);
            }
            catch
            {
                //if mongo can't be contacted it throws an exception and there's not much to do about it.
            }
        }

        /// <summary>
        /// This assumes the mongo.config was configured with the following options:
        /// systemLog:
        ///    destination: file
        ///    path: c:\mongo\data\log\mongo.log     
        ///    logAppend: true
        ///    logRotate: rename
        /// </summary>
        public async Task RotateLogAsync()
        {
            try
            {
                await this.RunAdminCommandAsync("logRotate", 1);
            }
            catch
            {
                //if mongo can't be contacted it throws an exception and there's not much to do about it.
            }
        }

        private async Task RunAdminCommandAsync(string commandName, int commandValue)
        {
            // The admin command is cancelled after 5 seconds, on top of the 2 second connect
            // timeout set in the constructor.
            var source = new CancellationTokenSource(5000);
            var database = this.mongoClient.GetDatabase("admin");
            await database.RunCommandAsync<BsonDocument>(new BsonDocument(commandName, commandValue), null, source.Token);
        }

        public void StartMongo()
        {
            mongoProcess = Process.Start(mongoStartInfo);

            if (mongoProcess != null)
            {
                // Needed for the process's Exited event to fire for anyone holding the Process
                // property.
                mongoProcess.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// The MongoDB system.log (text) file does not automatically purge itself.
        /// This could result in a huge log file if left to run for awhile.
        /// This routine is to be run at startup after the mongo process has been started.
        /// </summary>
        public void RotateAndPurgeLogs(long maxLogSize, int maxFilesToKeep)
        {
            // FileInfo caches Length from its first read, so without Refresh a size from an
            // earlier check would be compared.
            this.mongoLogFile.Refresh();
            // A log exactly at maxLogSize is rotated.
            if (this.mongoLogFile.Length < maxLogSize) //see if the mongo.log file size is over our max threshold
            {
                return;
            }

            // Blocks until the rotate command finishes or fails. A failure is swallowed, so the
            // purge below still runs even when nothing was rotated.
            this.RotateLogAsync().Wait();

            //once rotated, we will purge off extra log files. 
            //We are going to keep the X most recent logs. 
            //Mongo doesn't really have a way to control this, but we can do it here
            var mongoLogFiles = this.mongoLogDirectory.EnumerateFiles("mongo.log.*");
            // Newest first, so Skip keeps the most recent maxFilesToKeep rotated files. With 7
            // files and maxFilesToKeep = 5, the 2 oldest are deleted. A value of 0 or less deletes
            // them all.
            foreach (var fileInfo in mongoLogFiles
                .OrderByDescending(x => x.CreationTimeUtc)
                .Skip(maxFilesToKeep)) //rotate down to the max log files we want to keep
            {
                try
                {
                    fileInfo.Delete();
                }
                catch { } //if we can't delete it for some reason, ignore this.
            }
        }

        public async Task<bool> IsMongoRunning(int timeoutInMilliseconds)
        {
            try
            {
                var database = this.mongoClient.GetDatabase("admin");
                var source = new CancellationTokenSource(timeoutInMilliseconds);
                // Any reply counts as running. Timeouts, cancellation and connection errors all
                // land in the catch and give false.
                await database.RunCommandAsync<BsonDocument>(this.ping, null, source.Token);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
