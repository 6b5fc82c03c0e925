/*
 * Pairs a compiler error with the code file it belongs to, so a list can show both together.
 */
using System.CodeDom.Compiler;
using System.Security.Cryptography;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device
{
    public class CompileErrorWrapper:NotifyBase
    {
        private readonly CompilerError _error;
        private readonly CodeFile _codeFile;

        public CompileErrorWrapper(CompilerError error, CodeFile codeFile)
        {
            _error = error;
            _codeFile = codeFile;
        }

        public CompilerError Error { get { return  _error; } }
        public CodeFile CodeFile { get { return _codeFile; } }
        /// <summary>
        /// Built from the ToString of the code file and the error, separated by a colon.
        /// </summary>
        public string ErrorString { get { return $"{CodeFile}: {Error}"; } }

    }
}
