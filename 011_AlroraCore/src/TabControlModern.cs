/*
 * Adds four brush-valued dependency properties to a tab control derived from TabControlWithMargin,
 * so that styles, templates and bindings can set and read them. The static constructor registers
 * each property, and each CLR property is only a typed wrapper over GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Media;

namespace Alrora.Core
{
    public class TabControlModern : TabControlWithMargin
    {
        /// <summary>
        /// These are assigned in the static constructor, which runs before any instance is created,
        /// so every wrapper below can read its registered property.
        /// </summary>
        public static readonly DependencyProperty BackgroundBrushProperty;
        public static readonly DependencyProperty BackgroundSelectedBrushProperty;
        public static readonly DependencyProperty BorderNotSelectedBrushProperty;
        public static readonly DependencyProperty ForegroundNotSelectedBrushProperty;

        /// <summary>
        /// The cast in the getter holds because each property is registered as SolidColorBrush, so
        /// WPF rejects any other brush type on SetValue.
        /// </summary>
        public SolidColorBrush BackgroundBrush
        {
            get { return (SolidColorBrush)base.GetValue(BackgroundBrushProperty); }
            set { base.SetValue(BackgroundBrushProperty, value); }
        }
        public SolidColorBrush BackgroundSelectedBrush
        {
            get { return (SolidColorBrush)base.GetValue(BackgroundSelectedBrushProperty); }
            set { base.SetValue(BackgroundSelectedBrushProperty, value); }
        }
        public SolidColorBrush BorderNotSelectedBrush
        {
            get { return (SolidColorBrush)base.GetValue(BorderNotSelectedBrushProperty); }
            set { base.SetValue(BorderNotSelectedBrushProperty, value); }
        }
        public SolidColorBrush ForegroundNotSelectedBrush
        {
            get { return (SolidColorBrush)base.GetValue(ForegroundNotSelectedBrushProperty); }
            set { base.SetValue(ForegroundNotSelectedBrushProperty, value); }
        }

        /// <summary>
        /// The defaults are white for three brushes and black for ForegroundNotSelectedBrush.
        /// Brushes.White and Brushes.Black are frozen shared instances, so a default used by many
        /// controls cannot be changed through any one of them.
        /// </summary>
        static TabControlModern()
        {
            BackgroundBrushProperty = DependencyProperty.Register("BackgroundBrush", typeof(SolidColorBrush), typeof(TabControlModern), new PropertyMetadata(Brushes.White));
            BackgroundSelectedBrushProperty = DependencyProperty.Register("BackgroundSelectedBrush", typeof(SolidColorBrush), typeof(TabControlModern), new PropertyMetadata(Brushes.White));
            BorderNotSelectedBrushProperty = DependencyProperty.Register("BorderNotSelectedBrush", typeof(SolidColorBrush), typeof(TabControlModern), new PropertyMetadata(Brushes.White));
            ForegroundNotSelectedBrushProperty = DependencyProperty.Register("ForegroundNotSelectedBrush", typeof(SolidColorBrush), typeof(TabControlModern), new PropertyMetadata(Brushes.Black));

        }
    }
}
