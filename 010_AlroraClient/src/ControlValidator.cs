namespace Alrora.Client
{
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Shows the validation errors of a device screen again (e.g. after it is re-attached): every
    /// binding of the element and the elements below it is validated anew.
    /// </summary>
    public static class ControlValidator
    {
        public static void RePopValidationErrors(DependencyObject element)
        {
            if (element == null)
                return;

            var properties = element.GetLocalValueEnumerator();
            while (properties.MoveNext())
            {
                var expression = BindingOperations.GetBindingExpression(element, properties.Current.Property);
                if (expression != null)
                    expression.ValidateWithoutUpdate();
            }

            if (element is Visual)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                    RePopValidationErrors(VisualTreeHelper.GetChild(element, i));
            }
        }
    }
}
