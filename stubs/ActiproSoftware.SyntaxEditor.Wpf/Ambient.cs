// Stand-in for the syntax-editor suite's ambient services: the shared assembly repository of the
// .NET languages and the background parse-request dispatcher. The stand-in keeps no cache and
// parses nothing in the background, so both are empty until a host sets them.
using System;

namespace ActiproSoftware.Text.Languages.DotNet.Reflection
{
    public interface IAssemblyRepository
    {
        /// <summary>Removes cached assembly data no longer in use.</summary>
        void PruneCache();
    }

    public static class AmbientAssemblyRepositoryProvider
    {
        public static IAssemblyRepository Repository { get; set; }
    }
}

namespace ActiproSoftware.Text.Parsing
{
    public interface IParseRequestDispatcher : IDisposable
    {
    }

    public static class AmbientParseRequestDispatcherProvider
    {
        public static IParseRequestDispatcher Dispatcher { get; set; }
    }
}
