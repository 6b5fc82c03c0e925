/*
 * A WPF text box for typing HL7 paths in upper case that inserts dashes as the user types and
 * keeps the HL7Path dependency property in sync in both directions. Each text change parses the
 * text into HL7Path and colours it blue on success or red on failure. Setting the property from
 * outside rewrites the text. The mutate flag stops that callback from overwriting the text while a
 * parse assigns the property.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Alrora.Core
{
  using HL7;
  
  public class PathTextBox: TextBox
  {
    public PathTextBox()
    {
      CharacterCasing = CharacterCasing.Upper;

      this.FontFamily = new FontFamily("Consolas");
      this.FontWeight = FontWeights.Bold;
      this.FontSize = 12;

      // Re-parses when the box becomes visible, because the override skips parsing while hidden.
      this.IsVisibleChanged += (c, d) => OnTextChanged();
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);

      if (Visibility != Visibility.Visible) return;
      
      // Only insertions are auto-formatted, so backspacing over an inserted dash is not undone.
      if (!e.Changes.Any(c => c.RemovedLength > 0))
        switch (CaretIndex)
        {
          case 3 when Text.Length == 3:
            Text += "-";
            CaretIndex = 4;
            break;

          // Typing "PID" gives "PID-"; a further "-" makes "PID--", trimmed back to "PID-", and
          // "[" makes "PID-[", rewritten to "PID[".
          case 5 when CaretIndex == 5 && Text.Length == 5:
            if (Text.EndsWith("--"))
            {
              Text = Text.Substring(0, 4);
              CaretIndex = 4;
            }
            else
              if (Text.EndsWith("-["))
            {
              Text = Text.Substring(0, 3) + "[";
              CaretIndex = 4;
            }
            break;

          default:
            // After a bracketed part such as "PID[1]", a dash is appended once, and the caret
            // moves one past where it was.
            if (Text.EndsWith("]") && !Text.Contains("-"))
            {
              var i = CaretIndex;

              Text += "-";

              CaretIndex = i + 1;
            }
            break;
        }

      OnTextChanged();
    }

    private bool mutate;

    void OnTextChanged()
    {
      try
      {
        if (string.IsNullOrWhiteSpace(Text)) return;

        mutate = true;

        var path = new HL7Path(Text);

        if (path.Field == 0)
          throw new Exception("Field index should be greater than 0");

        // A negative field keeps the previous HL7Path and colour.
        if (path.Field < 0)
          return;

        HL7Path = path;

        Foreground = Brushes.Blue;
      }
      catch
      {
        Foreground = Brushes.Red;
      }
      finally
      {
        mutate = false;
      }
    }

    public HL7Path HL7Path
    {
      get { return (HL7Path)GetValue(HL7PathProperty); }
      set { SetValue(HL7PathProperty, value); }
    }

    public static readonly DependencyProperty HL7PathProperty =
      DependencyProperty.Register("HL7Path", typeof(HL7Path), typeof(PathTextBox), new PropertyMetadata(OnHL7PathChanged));

    private static void OnHL7PathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var box = (PathTextBox)d;

      // Ignores changes made by the parse itself, so the user's text is not replaced by the path's
      // formatted form.
      if (box.mutate) return;

      box.Text = e.NewValue is HL7Path path ? path.ToString(false, false) : string.Empty;
    }
  }
}
