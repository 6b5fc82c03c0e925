using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Core;

namespace Alrora.Device
{
    /// <summary>
    /// Editor of one expression: a single-line syntax editor with the expression language, kept in
    /// step with the bound expression evaluator.
    /// </summary>
    public class ExpressionViewerControl : UserControl, IExpressionEvaluatorControl
    {
        public static readonly DependencyProperty ExpressionEvaluatorProperty = DependencyProperty.Register("ExpressionEvaluator", typeof(IExpressionEvaluator), typeof(ExpressionViewerControl), new PropertyMetadata(null, (o, e) => ((ExpressionViewerControl)o).OnEvaluatorChanged()));

        private readonly SyntaxEditor editor = new SyntaxEditor { AcceptsReturn = false };
        private bool updating;

        public ExpressionViewerControl()
        {
            editor.Document.Language = new ExpressionLanguage();
            Content = editor;
            editor.DocumentTextChanged += (s, e) =>
            {
                if (updating) return;
                if (ExpressionEvaluator != null) ExpressionEvaluator.Expression = editor.Text;
                ExpressionTextChanged?.Invoke(this, new ExpressionTextChangedEventArgs(editor.Text));
            };
        }

        public event EventHandler<ExpressionTextChangedEventArgs> ExpressionTextChanged;

        public IExpressionEvaluator ExpressionEvaluator
        {
            get { return (IExpressionEvaluator)GetValue(ExpressionEvaluatorProperty); }
            set { SetValue(ExpressionEvaluatorProperty, value); }
        }

        public DependencyProperty ExpressionEvaluatorDependencyProperty
        {
            get { return ExpressionEvaluatorProperty; }
        }

        private void OnEvaluatorChanged()
        {
            updating = true;
            try
            {
                editor.Text = ExpressionEvaluator == null ? string.Empty : ExpressionEvaluator.Expression ?? string.Empty;
            }
            finally
            {
                updating = false;
            }
        }
    }
}
