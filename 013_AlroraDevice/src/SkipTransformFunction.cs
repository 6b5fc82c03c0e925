/*
 * Defines a transform step whose Evaluate returns a new BypassTransform marker regardless of
 * context or repeat indexes; its Description presents this as skipping all later transform steps.
 * On construction it gives the owning Transform a default brace-wrapped description. It has no
 * popup editor and never sets a target path, and it exposes Source only as a serialized property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alrora.Core.HL7;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using Alrora.Device.TransformBase.Editors;
using Alrora.Core;

namespace Alrora.Device
{
    [DataContract]
    public class SkipTransformFunction : NotifyBase, ITransformFunction
    {
        private Transform _transform;
        private string _source;
        private Exception _validationError;

        public SkipTransformFunction(Transform transform)
        {
            Transform = transform;
            UpdateDescription();
        }

        /// <summary>
        /// Overwrites the description only when it is blank or already wrapped in braces, treating
        /// braces as a generated description: "{Copy PID}" is replaced, "Copy PID" is kept. A null
        /// Transform leaves nothing to update.
        /// </summary>
        private void UpdateDescription()
        {
            if (Transform == null) 
                return;

            if (string.IsNullOrWhiteSpace(Transform.Description) || (Transform.Description.StartsWith("{") && Transform.Description.EndsWith("}")))
            {
                Transform.Description = "{Skip all subsequent transform steps}";
            }
        }

        #region ITransformFunction Members

        public Transform Transform
        {
            get { return _transform; }
            set
            {
                if (_transform != value)
                {
                    _transform = value;
                    RaisePropertyChanged("Transform");
                }
            }
        }

        public string Description
        {
            get { return "Allows you to skip all subsequent transform steps and set control to the next device."; }
        }

        public bool SetsTargetPath
        {
            get { return false; }
        }

        public ITransformFunction CreateNew(Transform transform, HL7Path? targetPath)
        {
            return new SkipTransformFunction(transform);
        }

        public object Editor
        {
            get { return new SkipTransformEditor(this); }
        }

        public object PopupEditor
        {
            get { return null; }
        }

        [DataMember]
        public string Source
        {
            get
            {
                return _source;
            }
            set
            {
                if (_source != value)
                {
                    _source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        public string Name
        {
            get { return "Skip Transforms"; }
        }

        public object Icon
        {
            get
            {
                var image = new Image();
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Device;component/Images/SkipTransform.png", UriKind.RelativeOrAbsolute));
                return image;
            }
        }

        public string Type
        {
            get
            {
                return GetType().FullName;
            }
        }

        public object Evaluate(IMessageContext context, int segmentRepeat, int fieldRepeat)
        {
            // A new marker on each call; the arguments are not used.
            return new BypassTransform();
        }

        public Exception ValidationError
        {
            get { return _validationError; }
            set
            {
                if (_validationError != value)
                {
                    _validationError = value;
                    RaisePropertyChanged("ValidationError");
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Has no members, so only its type carries meaning.
    /// </summary>
    public class BypassTransform
    {
    }
}
