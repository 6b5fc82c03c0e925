using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Alrora.DataLayer.Tests")]
