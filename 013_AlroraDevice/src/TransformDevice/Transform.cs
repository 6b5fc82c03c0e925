using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using Alrora.Core;

namespace Alrora.Device.TransformDevice
{
    /// <summary>
    /// Serializable model of one transform step. Only members marked DataMember are persisted;
    /// editor state, output and compiled method info are rebuilt at runtime.
    /// </summary>
    [DataContract]
	public class Transform : NotifyBase
	{
		[DataMember]
		public string Condition { get; set; }
		[DataMember]
		public string Expression { get; set; }

		private int _index;
		[DataMember]
		public int Index
		{
			get
			{

				return _index;
			}
			set
			{
				if (_index != value)
				{

					_index = value;

					RaisePropertyChanged("Index");
				}
			}
		}

		public Transform()
		{
			// The no-match indicator starts hidden for every new instance.
			noMatchVisibility = (int)Visibility.Collapsed;
		}

		private string _TransformId;
		[DataMember]
		public string TransformId
		{
			get
			{

				return _TransformId;
			}
			set
			{
				if (_TransformId != value)
				{

					_TransformId = value;

					RaisePropertyChanged("TransformId");
				}
			}
		}

		private string _name;
		[DataMember]
		public string Name
		{
			get
			{

				return _name;
			}
			set
			{
				if (_name != value)
				{

					_name = value;

					RaisePropertyChanged("Name");
				}
			}
		}

		private string _description;
		[DataMember]
		public string Description
		{
			get
			{

				return _description;
			}
			set
			{
				if (_description != value)
				{

					_description = value;

					RaisePropertyChanged("Description");
				}
			}
		}

		private bool _isEnabled;
		[DataMember]
		public bool IsEnabled
		{
			get
			{

				return _isEnabled;
			}
			set
			{
				if (_isEnabled != value)
				{

					_isEnabled = value;

					RaisePropertyChanged("IsEnabled");
				}
			}
		}

		/// <summary>
		/// Not a DataMember, so validation state is never saved and starts false after load.
		/// </summary>
		private bool _hasValidationErrors;
		public bool HasValidationErrors
		{
			get
			{

				return _hasValidationErrors;
			}
			set
			{
				if (_hasValidationErrors != value)
				{

					_hasValidationErrors = value;

					RaisePropertyChanged("HasValidationErrors");
				}
			}
		}

		public TransformDeviceConfiguration TransformDeviceConfiguration
		{
			get { return transformDeviceConfiguration; }
			set { transformDeviceConfiguration = value; }
		}

		public object OutputMessage
		{
			get { return outputMessage; }
			set { outputMessage = value; }
		}

		public object NoMatchVisibility // a Visibility; object so the class loads without WPF
		{
			get { return (Visibility)noMatchVisibility; }
			set { noMatchVisibility = (int)(Visibility)value; }
		}

		public MethodInfo ExpressionMethodInfo
		{
			get { return expressionMethodInfo; }
			set { expressionMethodInfo = value; }
		}

		// Visibility values kept as int so the class loads on hosts without WPF.
		private int _pathOverlayVisibility = (int)Visibility.Collapsed;
		public object PathOverlayVisibility // a Visibility; object so the class loads without WPF
		{
			get { return (Visibility)_pathOverlayVisibility; }
			set
			{
				if (_pathOverlayVisibility != (int)(Visibility)value)
				{
					_pathOverlayVisibility = (int)(Visibility)value;
					RaisePropertyChanged("PathOverlayVisibility");

				}
			}
		}

		private object _transformUI; // a SnippetEditor; object so the class loads on hosts without WPF
		private object _conditionUI; // a SnippetEditor; object so the class loads on hosts without WPF

        private TransformDeviceConfiguration transformDeviceConfiguration;
        private object outputMessage;
        private int noMatchVisibility;
        private MethodInfo expressionMethodInfo;

	    /// <summary>
	    /// Drops both cached editors and raises change notifications so bound views fetch fresh
	    /// editors through the lazy getters below.
	    /// </summary>
	    public void ResetUIs()
		{
			_transformUI = null;
			_conditionUI = null;
			RaisePropertyChanged("TransformUI");
			RaisePropertyChanged("ConditionUI");
		}

		/// <summary>
		/// Created on first access and cached until ResetUIs; the false argument marks this as the
		/// expression editor rather than the condition editor.
		/// </summary>
		public virtual object TransformUI // a SnippetEditor; object so the class loads on hosts without WPF
		{
			get
			{
				if (_transformUI == null)
				{
					_transformUI = new SnippetEditor(this, false);
				}
				return _transformUI;
			}
		}

		public object ConditionUI // a SnippetEditor; object so the class loads on hosts without WPF
		{
			get
			{
				if (_conditionUI == null)
				{
					// True marks this editor as the condition editor.
					_conditionUI = new SnippetEditor(this, true);
				}
				return _conditionUI;
			}
		}
	}
}
