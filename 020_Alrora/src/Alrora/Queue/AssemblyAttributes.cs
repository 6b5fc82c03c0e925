using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Alrora.Queue.Tests")]
