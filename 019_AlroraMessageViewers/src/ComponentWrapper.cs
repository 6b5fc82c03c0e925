/*
 * Exposes one HL7 subcomponent as two read-only bindable strings: its path string and its value.
 * Both are read from the subcomponent on every access.
 */
#region Using Directives

using Alrora.Core.HL7;

#endregion

namespace Alrora.MessageViewers
{
    public class ComponentWrapper
    {
        private readonly HL7Subcomponent m_Component;

        public ComponentWrapper(HL7Subcomponent component)
        {
            m_Component = component;
        }

        public string Path
        {
            get { return m_Component.Path.HL7PathString; }
        }

        public string ComponentValue
        {
            get { return m_Component.Value; }
        }
    }
}
