using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Alrora.ChannelRunner.Tests")]
