/*
 * Prints a WPF element on one landscape page under a text caption. After the user confirms the
 * dialog, it draws the caption, a rule and the element into a DrawingVisual with a 30-unit margin,
 * scales that visual to fit the printable area, and sends it to the printer.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Utilities
{
    public static class PrintHelper
    {
        public static void Print(FrameworkElement ele, string name)
        {
            var print = new PrintDialog { PrintTicket = { PageOrientation = PageOrientation.Landscape } };
            // ShowDialog returns a nullable bool, so cancel and close both leave without printing.
            if (print.ShowDialog() != true) return;
            var text = new FormattedText(name, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.Black) { MaxTextWidth = print.PrintableAreaWidth };

            // scale the element to fit the page
            var scale = Math.Min(print.PrintableAreaWidth / (ele.ActualWidth + 60), (print.PrintableAreaHeight - (text.Height + 10)) / (ele.ActualHeight + 60));

            // create a drawing visual for the element
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                var vb = new VisualBrush(ele);

                // The element starts below the caption plus a 10-unit gap, the same height
                // subtracted when computing the scale.
                dc.DrawRectangle(vb, null, new Rect(new Point(30, 30 + text.Height + 10), new Size(ele.ActualWidth, ele.ActualHeight)));

                dc.DrawText(text, new Point(30, 30));

                dc.DrawLine(new Pen(Brushes.Black, 1), new Point(30, 30), new Point(print.PrintableAreaWidth - 60, 30));
            }
            // apply the scale transform
            visual.Transform = new ScaleTransform(scale, scale);

            // send the visual to the printer queue to be printed
            print.PrintVisual(visual, name);
        }
    }
}
