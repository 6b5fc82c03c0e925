using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Alrora.Core
{
    /// <summary>
    /// An adorner that shows a FrameworkElement over the element it adorns, sized to that element.
    /// </summary>
    public class FrameworkElementAdorner : Adorner
    {
        private readonly FrameworkElement m_Child;

        public FrameworkElementAdorner(FrameworkElement adornerChildElement, FrameworkElement adornedElement)
            : base(adornedElement)
        {
            m_Child = adornerChildElement;
            AddLogicalChild(m_Child);
            AddVisualChild(m_Child);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            return m_Child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_Child.Measure(constraint);
            return m_Child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_Child.Arrange(new Rect(AdornedElement.RenderSize));
            return finalSize;
        }
    }
}
