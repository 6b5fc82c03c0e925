/*
 * Event argument that carries a single settable result object.
 */
using System;
using Antlr.Runtime.Tree;
using Alrora.Core.HL7;

namespace Alrora.Share.Expression
{
    public class ParameterArgs : EventArgs
    {
        public object Result { get; set; }
    }
}
