/*
 * Event arguments that carry a syntax editor completion session, fixed once built, together with
 * the HL7 path it applies to, which handlers may replace.
 */
using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Alrora.Core.HL7;

namespace Alrora.Device
{
    public class CompletionListEventArg : EventArgs
    {
        public CompletionListEventArg(CompletionSession session, HL7Path path)
        {
            Session = session;
            ActivePath = path;
        }
        public CompletionSession Session { get; private set; }
        public HL7Path ActivePath { get; set; }
    }
}
