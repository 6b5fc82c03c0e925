/*
 * Spreads a read-only state down a WPF element tree through the inherited IsReadOnly attached
 * property. When the inherited value changes on an element, the callback first checks exemptions
 * (IgnoreReadOnly on the element or its templated parent). It then looks up the element's exact
 * runtime type in a table of supported controls and flips either IsEnabled or IsReadOnly by
 * reflection. Controls already locked when the state switched on are remembered in a static set,
 * so switching off leaves them as they were. RegisterControlType adds further types.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Reflection;
using System.Diagnostics;

namespace Alrora.Core
{
    public class ReadOnlyPanel : Grid
    {
        /// <summary>
        /// Elements that were already locked when IsReadOnly turned on; the stored value is unused,
        /// so the dictionary acts as a concurrent set keyed by element.
        /// </summary>
        private static readonly ConcurrentDictionary<object, object> m_ReadonlyElements = new ConcurrentDictionary<object, object>();
        /// <summary>
        /// Keyed by exact runtime type, so a subclass of a listed control is not matched unless it
        /// is registered itself.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ElementTypeInfo> m_SupportedTypes;

        public static readonly DependencyProperty IsReadOnlyProperty;

        public static readonly DependencyProperty IgnoreReadOnlyProperty;

        /// <summary>
        /// IsEnabled is the property we use to disable read only elements, with the exception of the
        /// text boxes and grids which use IsReadOnly
        /// </summary>
        private class ElementTypeInfo
        {
            /// <summary>
            /// Resolves the public property by name once; IsEnabledDependencyProperty is true only
            /// for IsEnabled, whose written value is the inverse of read-only.
            /// </summary>
            public ElementTypeInfo(Type type, string propertyName)
            {
                Type = type;
                PropertyInfo = type.GetProperty(propertyName);

                if (PropertyInfo == null)
                    Debugger.Launch();

                IsEnabledDependencyProperty = (propertyName == "IsEnabled");
            }

            private Type Type { get; }

            public bool IsEnabledDependencyProperty { get; }

            public PropertyInfo PropertyInfo { get; }
        }

        static ReadOnlyPanel()
        {
            // Inherits lets a value set on a panel reach every descendant, and each descendant's
            // own change callback then applies it.
            IsReadOnlyProperty = DependencyProperty.RegisterAttached("IsReadOnly",
                typeof(bool), typeof(ReadOnlyPanel),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ReadOnlyPropertyChanged));

            // Also inherited, so exempting a container exempts everything below it; it has no
            // callback, so changing it later does not re-apply any state.
            IgnoreReadOnlyProperty = DependencyProperty.RegisterAttached(
                "IgnoreReadOnly", typeof(bool), typeof(ReadOnlyPanel),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            m_SupportedTypes = new ConcurrentDictionary<Type, ElementTypeInfo>();

            Type t = typeof(ComboBox);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsEnabled");

            t = typeof(TextBlock);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsEnabled");

            t = typeof(TextBox);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsReadOnly");

            t = typeof(RadioButton);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsEnabled");

            t = typeof(DataGrid);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsReadOnly");

            t = typeof(DataGridExt);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsReadOnly");

            t = typeof(RichTextBox);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsReadOnly");

            t = typeof(Button);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsEnabled");

            t = typeof(PasswordBox);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsEnabled");

            t = typeof(CheckBox);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsEnabled");

            t = typeof(MenuItem);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsEnabled");

            t = typeof(Hyperlink);
            m_SupportedTypes[t] = new ElementTypeInfo(t, "IsEnabled");
        }

        public static void RegisterControlType(Type type, string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentException("propertyName cannot be empty");

            // TryAdd keeps an existing entry, so a type already in the table, including the
            // built-in ones, is not overridden.
            m_SupportedTypes.TryAdd(type, new ElementTypeInfo(type, propertyName));
        }

        public static bool GetIsReadOnly(DependencyObject o)
        {
            return (bool)o.GetValue(IsReadOnlyProperty);
        }

        public static void SetIsReadOnly(DependencyObject o, bool value)
        {
            o.SetValue(IsReadOnlyProperty, value);
        }

	    private static void ReadOnlyPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
	    {
	        bool newIsReadOnly = (bool) e.NewValue;

	        // We only deal with FrameworkElements and FrameworkContentElements (e.g. Hyperlink)
	        FrameworkElement element = o as FrameworkElement;
	        if (element == null && !(o is FrameworkContentElement)) return;

	        // Is this control exempted from getting set to read only?
	        if (element == null ? GetIgnoreReadOnly(o) : IgnoresReadOnly(element))
	            return;

	        // Is the control's templated parent exempted from getting set to read only?
	        if (element?.TemplatedParent != null && IgnoresReadOnly(element.TemplatedParent as FrameworkElement))
	            return;

	        // If this element is a ReadOnlyPanel, pass the IsReadOnly on to see if its children match
	        // up to any supported types.
	        ReadOnlyPanel replacePanel = o as ReadOnlyPanel;
	        // A nested ReadOnlyPanel gets the value set locally and lets inheritance carry it on
	        // to its children; the panel itself is never toggled.
	        if (replacePanel != null)
	        {
	            replacePanel.SetValue(IsReadOnlyProperty, (bool) newIsReadOnly);
	            return;
	        }

            Type objType = o.GetType();
            ElementTypeInfo typeInfo;
            if (m_SupportedTypes.TryGetValue(objType, out typeInfo))
            {
                // Any exception from the reflected GetValue or SetValue is swallowed, leaving the
                // element as it was.
                try
                {
                    if (newIsReadOnly)
                    {
                        var val = typeInfo.PropertyInfo.GetValue(o) as bool?;
                        // Example: a Button already disabled (IsEnabled false) or a TextBox
                        // already read-only (IsReadOnly true) is recorded and left alone;
                        // otherwise IsEnabled types get false written and IsReadOnly types get
                        // true.
                        if (typeInfo.IsEnabledDependencyProperty && val == false || !typeInfo.IsEnabledDependencyProperty && val == true)
                            m_ReadonlyElements[o] = null;
                        else
                            typeInfo.PropertyInfo.SetValue(o, !typeInfo.IsEnabledDependencyProperty);
                    }
                    else
                    {
                        object removed;
                        // Recorded elements are only removed from the set and keep their earlier
                        // locked state; all others get IsEnabled true or IsReadOnly false.
                        if (!m_ReadonlyElements.TryRemove(o, out removed))
                            typeInfo.PropertyInfo.SetValue(o, typeInfo.IsEnabledDependencyProperty);
                    }
                }
                catch {}
            }
        }

        public static bool GetIgnoreReadOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(IgnoreReadOnlyProperty);
        }

        public static void SetIgnoreReadOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(IgnoreReadOnlyProperty, value);
        }

        private static bool IgnoresReadOnly(FrameworkElement fe)
        {
            if (fe == null)
                return false;

			// xamDataGrids are strange in that sometimes the MenuItem itself doesn't see the commands bound
			// to it, but by going upwards to the context menu it's parent, they do get set correctly, so
			// use the context menu element instead.
			if (fe is MenuItem)
			{
				// If no ContextMenu ancestor is found, the MenuItem's own IgnoreReadOnly value is
				// used.
				ContextMenu parent = WPFHelpers.GetParentOfType(fe, typeof (ContextMenu), false) as ContextMenu;
		
				if (parent != null)
					fe = parent;
			}

            object ret = fe?.GetValue(IgnoreReadOnlyProperty);
	        if (ret == null)
                return false;

            return (bool) ret;
        }

    }
}
