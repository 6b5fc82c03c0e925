/*
 * Multi-binding converter that renders a text with the words of a search query highlighted,
 * returning a horizontal StackPanel of TextBlocks wrapped in parentheses. The query is split into
 * words and "and"/"or" are dropped. Every case-insensitive occurrence of each remaining word is
 * located. The occurrences are then laid out by position as orange blocks between plain blocks of
 * the surrounding text. A new panel is built on each call, while one lazily created static
 * instance serves all XAML uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Alrora.Client
{
    public class SearchHighlightConverter : MarkupExtension, IMultiValueConverter
    {
        private static SearchHighlightConverter _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new SearchHighlightConverter());
        }

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var original = value[0] as string;
            var token = value[1] as string;
            // A blank text or query yields the plain string "(?)" instead of a panel.
            if (string.IsNullOrWhiteSpace(original) || string.IsNullOrWhiteSpace(token))
                return "(?)";

            // create highlighted text run for matching token, regular for the rest
            StackPanel textBlock = new StackPanel() { Orientation = Orientation.Horizontal };

            textBlock.Children.Add(new TextBlock() { Text = "(" });

            // RemoveEmptyEntries makes each word non-empty, so the search below always advances
            // and ends.
            var tokens = token.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).Where(w => string.Compare(w, "and", StringComparison.InvariantCultureIgnoreCase) != 0 &&
                                                                                          string.Compare(w, "or", StringComparison.InvariantCultureIgnoreCase) != 0);
            var matches = new List<Tuple<int, int>>(); // start, end
            foreach (var t in tokens)
            {
                int idx = 0;
                do
                {
                    int found = original.IndexOf(t, idx, StringComparison.InvariantCultureIgnoreCase);
                    if (found < 0)
                        break;

                    matches.Add(new Tuple<int, int>(found, found + t.Length));
                    // Resuming after the match keeps occurrences of the same word from
                    // overlapping: "aa" in "aaaa" matches at 0 and 2.
                    idx = found + t.Length;
                } while (idx <= original.Length);
            }

            int prev = 0;
            // prev marks where the last highlighted block ended; text between it and the next
            // match start becomes a plain block. Example: text "Order Service" with query "ser and
            // or" gives "(", "Order ", highlighted "Ser", "vice", ")".
            foreach (var m in matches.OrderBy(l => l.Item1))
            {
                if (m.Item1 - prev > 0)
                {
                    TextBlock txt = new TextBlock() { Text = original.Substring(prev, m.Item1 - prev) };
                    textBlock.Children.Add(txt);
                }

                TextBlock hl = new TextBlock()
                {
                    Text = original.Substring(m.Item1, m.Item2 - m.Item1),
                    Background = Brushes.Orange,
                };

                textBlock.Children.Add(hl);

                prev = m.Item2;
            }

            if(prev < original.Length)
            {
                TextBlock txt = new TextBlock() { Text = original.Substring(prev, original.Length - prev) };
                textBlock.Children.Add(txt);
            }

            textBlock.Children.Add(new TextBlock() { Text = ")" });

            return textBlock;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
