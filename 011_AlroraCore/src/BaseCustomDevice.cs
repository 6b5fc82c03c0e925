using System.Collections.Generic;

namespace Alrora.Core
{
    /// <summary>
    /// Base class of the devices users write as custom code: the device compiler builds classes
    /// deriving from it, sets their MessageChannel and hands them the code templates (file name to
    /// code) and resolved reference paths their Razor templates use; they override the BaseDevice
    /// members they need (Start, Stop, ProcessMessage...).
    /// </summary>
    public class BaseCustomDevice : BaseDevice, IBaseCustomCode
    {
        private readonly Dictionary<string, string> m_Templates = new Dictionary<string, string>();
        private readonly List<string> m_References = new List<string>();

        public Dictionary<string, string> Templates => m_Templates;

        public List<string> References => m_References;
    }
}
