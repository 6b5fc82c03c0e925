/*
 * Supplies a tick strategy for DynamicDataDisplay date-time axes that ignores the visible time
 * span and always picks minute-level tick units.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Win32;
using Alrora.Core;
using System.Windows.Media.Effects;
using System.Data.Odbc;
using Alrora.Core.Windows;
using System.IO.Ports;
using System.Windows.Threading;
using System.Runtime.Serialization.Json;
using Alrora.Device;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.ComponentModel.Design.Serialization;

namespace Alrora.SystemDevice.SystemSettings
{
	public class HourAlwaysDefaultDateTimeTicksStrategy : DefaultDateTimeTicksStrategy
	{
		public override DifferenceIn GetDifference(TimeSpan span)
		{
			// The span argument is unused, so zooming in or out never changes the tick unit.
			return DifferenceIn.Minute;
		}
	}
}
