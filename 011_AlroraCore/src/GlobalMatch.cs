/*
 * Pairs a regex match and its on-screen rectangle with the global setting it refers to. Only
 * Global raises change notification.
 */
using System.Text.RegularExpressions;
using System.Windows;

namespace Alrora.Core
{
	public class GlobalMatch : NotifyBase
	{
		IGlobalSetting m_Global;
		public IGlobalSetting Global
		{
			get { return m_Global; }
			set
			{
				if(m_Global != value)
				{
					m_Global = value;
					RaisePropertyChanged("Global");
				}
			}
		}

		public Match Match { get; set; }
		public Rect Rect { get; set; }
		public string ParsedName { get; set; }
		public GlobalSettingScope ParsedScope { get; set; }
	}
}
