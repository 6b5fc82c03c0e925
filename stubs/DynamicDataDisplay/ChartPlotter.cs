// Stand-in for DynamicDataDisplay (D3): ChartPlotter and the plotter-side types the system devices use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>A rectangle in data (viewport) coordinates.</summary>
    public struct DataRect
    {
        public DataRect(Point point1, Point point2)
        {
            XMin = Math.Min(point1.X, point2.X);
            XMax = Math.Max(point1.X, point2.X);
            YMin = Math.Min(point1.Y, point2.Y);
            YMax = Math.Max(point1.Y, point2.Y);
        }

        public double XMin { get; }
        public double XMax { get; }
        public double YMin { get; }
        public double YMax { get; }
    }

    /// <summary>Maps between screen points and data coordinates for the plotter's current visible rectangle and size.</summary>
    public sealed class CoordinateTransform
    {
        private readonly ChartPlotter _plotter;

        internal CoordinateTransform(ChartPlotter plotter)
        {
            _plotter = plotter;
        }

        public Point ScreenToViewport(Point screen)
        {
            var visible = _plotter.Visible;
            double width = Math.Max(_plotter.ActualWidth, 1), height = Math.Max(_plotter.ActualHeight, 1);
            return new Point(visible.XMin + screen.X / width * (visible.XMax - visible.XMin),
                             visible.YMax - screen.Y / height * (visible.YMax - visible.YMin));
        }
    }

    public static class CoordinateTransformExtensions
    {
        public static Point ScreenToViewport(this Point screenPoint, CoordinateTransform transform)
        {
            return transform.ScreenToViewport(screenPoint);
        }
    }

    /// <summary>The visible area of a plotter.</summary>
    public sealed class Viewport2D
    {
        private readonly ChartPlotter _plotter;

        internal Viewport2D(ChartPlotter plotter)
        {
            _plotter = plotter;
        }

        public DataRect Visible
        {
            get { return _plotter.Visible; }
            set { _plotter.Visible = value; }
        }

        /// <summary>Zooms around the centre: a factor above 1 shows a larger area, one below 1 a smaller one.</summary>
        public void Zoom(double factor)
        {
            var v = Visible;
            double cx = (v.XMin + v.XMax) / 2, cy = (v.YMin + v.YMax) / 2;
            double hw = (v.XMax - v.XMin) / 2 * factor, hh = (v.YMax - v.YMin) / 2 * factor;
            Visible = new DataRect(new Point(cx - hw, cy - hh), new Point(cx + hw, cy + hh));
        }
    }

    /// <summary>The elements shown on a plotter.</summary>
    public sealed class PlotterChildrenCollection : Collection<object>
    {
        private readonly ChartPlotter _plotter;

        internal PlotterChildrenCollection(ChartPlotter plotter)
        {
            _plotter = plotter;
        }

        public void RemoveAll(Type type)
        {
            foreach (var item in this.Where(type.IsInstanceOfType).ToList())
                Remove(item);
        }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            if (item is UIElement element)
                _plotter.CentralGrid.Children.Add(element);
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is UIElement element)
                _plotter.CentralGrid.Children.Remove(element);
            base.RemoveItem(index);
        }
    }

    /// <summary>The plotter's context menu with the entries it adds by itself.</summary>
    public sealed class DefaultContextMenu
    {
        public ObservableCollection<object> StaticMenuItems { get; } = new ObservableCollection<object>
        {
            new MenuItem { Header = "Copy Screenshot" }, new MenuItem { Header = "Save Screenshot" },
            new MenuItem { Header = "Fit to View" }, new MenuItem { Header = "Quick Help" }, new MenuItem { Header = "Copy Data" }
        };
    }

    /// <summary>The legend listing the plotter's line graphs.</summary>
    public class Legend : ContentControl
    {
    }

    /// <summary>
    /// A plain chart plotter: a grid that holds its child elements and line graphs and keeps the visible data rectangle.
    /// No drawing is done.
    /// </summary>
    public class ChartPlotter : ContentControl
    {
        private DataRect _visible = new DataRect(new Point(0, 0), new Point(1, 1));

        public ChartPlotter()
        {
            CentralGrid = new Grid();
            Content = CentralGrid;
            Children = new PlotterChildrenCollection(this);
            Viewport = new Viewport2D(this);
            Transform = new CoordinateTransform(this);
            MainHorizontalAxis = new HorizontalAxis();
            MainVerticalAxis = new VerticalAxis();
        }

        public Grid CentralGrid { get; }
        public PlotterChildrenCollection Children { get; }
        public Viewport2D Viewport { get; }
        public CoordinateTransform Transform { get; }
        public Legend Legend { get; } = new Legend();
        public DefaultContextMenu DefaultContextMenu { get; } = new DefaultContextMenu();
        public GeneralAxis MainHorizontalAxis { get; set; }
        public GeneralAxis MainVerticalAxis { get; set; }

        public DataRect Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
    }

    public static class Plotter2DExtensions
    {
        public static LineGraph AddLineGraph(this ChartPlotter plotter, IPointDataSource pointSource, Color lineColor, double lineThickness, string description)
        {
            var graph = new LineGraph(pointSource) { Stroke = new SolidColorBrush(lineColor), StrokeThickness = lineThickness, Description = description };
            plotter.Children.Add(graph);
            return graph;
        }
    }

}

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    using System;
    using System.Windows.Media;

    public static class ColorHelper
    {
        private static readonly Random _random = new Random();

        public static Color RandomColor
        {
            get
            {
                lock (_random)
                    return Color.FromRgb((byte)_random.Next(256), (byte)_random.Next(256), (byte)_random.Next(256));
            }
        }
    }
}
