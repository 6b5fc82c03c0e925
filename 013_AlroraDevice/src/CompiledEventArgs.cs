/*
 * Carries a finished compile to event handlers, and defines the exception type used for
 * compilation failures.
 */
using System;
using System.CodeDom.Compiler;
using ActiproSoftware.Text.Utility;

namespace Alrora.Device
{
    public class CompiledEventArgs : EventArgs
    {
        private Compiler _compiler;
        private CompilerResults _compileResults;

        /// <summary>
        /// CompileResults is read once here, so these args keep that result even if the compiler
        /// later produces another. The private setters make both values fixed after construction.
        /// </summary>
        public CompiledEventArgs(Compiler compiler)
        {
            Compiler = compiler;
            CompilerResults = compiler.CompileResults;
        }

        public Compiler Compiler
        {
            get { return _compiler; }
            private set { _compiler = value; }
        }

        public CompilerResults CompilerResults
        {
            get { return _compileResults; }
            private set { _compileResults = value; }
        }

    }

    public class CodeCompilationException : Exception
    {
        public CodeCompilationException(string message)
            : base(message)
        {
        }
    }
}
