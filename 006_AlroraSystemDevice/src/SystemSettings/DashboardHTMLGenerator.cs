using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Alrora.Queue;
using Alrora.Share.Entity;

namespace Alrora.SystemDevice.SystemSettings
{
    /// <summary>
    /// The dashboard snapshot e-mail: an HTML table of the channels and their state, and for the channels
    /// flagged for it, a chart of the messages processed per hour since the cut-off, saved as a JPEG in the
    /// working directory and shown in the HTML as "cid:" plus its file name.
    /// </summary>
    public static class DashboardHTMLGenerator
    {
        private const string QueueDevicePlugin = "Alrora.SystemDevice.QueueDevice.QueueDevice";

        public static string GenerateHTML(IEnumerable<Channel> channels, DateTime cutOffDate, bool includeStatsCharts)
        {
            var html = new StringBuilder();
            html.Append("<html><body style=\"font-family:Segoe UI,Arial;font-size:10pt\">");
            html.AppendFormat("<h3>Dashboard since {0:yyyy-MM-dd HH:mm}</h3>", cutOffDate);
            html.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\"><tr><th>Group</th><th>Tab</th><th>Channel</th><th>State</th><th>Last Error</th></tr>");
            foreach (var channel in channels.Where(c => !c.IsDeleted && !c.IsSystemEntity).OrderBy(c => c.GroupName).ThenBy(c => c.TabName).ThenBy(c => c.Sequence))
            {
                html.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>",
                    WebUtility.HtmlEncode(channel.GroupName), WebUtility.HtmlEncode(channel.TabName), WebUtility.HtmlEncode(channel.Name),
                    channel.IsDisabled ? "Disabled" : channel.ActualState.ToString(), WebUtility.HtmlEncode(channel.LastError));
            }
            html.Append("</table>");

            if (includeStatsCharts)
            {
                foreach (var channel in channels.Where(c => ((ChannelFlags)c.Flags).HasFlag(ChannelFlags.Include_Historical_Charts_In_Status_Email)))
                    html.AppendFormat("<p>{0}<br/><img src=\"cid:{1}\"/></p>", WebUtility.HtmlEncode(channel.Name), ChartFileName(channel));
            }
            html.Append("</body></html>");
            return html.ToString();
        }

        /// <summary>
        /// Draws the processed-per-hour chart of each channel's queue devices; returns the full paths of the
        /// charts written.
        /// </summary>
        public static IEnumerable<string> GenerateHistoricalCharts(IEnumerable<Channel> channels, DateTime cutOffDate)
        {
            var files = new List<string>();
            foreach (var channel in channels)
            {
                var points = new List<Tuple<DateTime, long>>();
                foreach (var device in channel.Devices.Where(d => !d.IsDeleted && d.Plugin != null && d.Plugin.PluginClassName == QueueDevicePlugin))
                {
                    var stats = RepositoryProxyFactory.Instance.GetRepositoryByDeviceKey(device.DeviceKey)
                        .GetStatisticsSummary(cutOffDate.ToUniversalTime(), DateTime.UtcNow, device.DeviceKey)
                        .OrderBy(s => s.MeasurementDateTime).ToList();
                    // the snapshots are cumulative, five minutes apart: twelve differences make an hour
                    for (int i = 1; i < stats.Count; i++)
                        points.Add(Tuple.Create(stats[i].MeasurementDateTime.ToLocalTime(), (stats[i].Processed - stats[i - 1].Processed) * 12));
                }

                var path = Path.Combine(Environment.CurrentDirectory, ChartFileName(channel));
                DrawChart(path, channel.Name, points);
                files.Add(path);
            }
            return files;
        }

        private static string ChartFileName(Channel channel)
        {
            return string.Format("chart_{0:N}.jpg", channel.ChannelKey);
        }

        private static void DrawChart(string path, string title, List<Tuple<DateTime, long>> points)
        {
            const int width = 600, height = 200, margin = 30;
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 8))
            {
                graphics.Clear(Color.White);
                graphics.DrawString(title + " - messages processed per hour", font, Brushes.Black, margin, 4);
                graphics.DrawRectangle(Pens.Gray, margin, margin, width - 2 * margin, height - 2 * margin);
                if (points.Count > 1)
                {
                    var start = points.Min(p => p.Item1);
                    var span = Math.Max((points.Max(p => p.Item1) - start).TotalSeconds, 1);
                    var max = Math.Max(points.Max(p => p.Item2), 1);
                    var screen = points.OrderBy(p => p.Item1).Select(p => new PointF(
                        margin + (float)((p.Item1 - start).TotalSeconds / span) * (width - 2 * margin),
                        height - margin - (float)Math.Max(p.Item2, 0) / max * (height - 2 * margin))).ToArray();
                    graphics.DrawLines(Pens.Blue, screen);
                    graphics.DrawString(max.ToString("N0"), font, Brushes.Black, 2, margin);
                }
                bitmap.Save(path, ImageFormat.Jpeg);
            }
        }
    }
}
