/*
 * Removes segments from the HL7 message taken from the evaluation context, either keeping only
 * segments whose names match the configured patterns or dropping those that match. Settings live
 * in a configuration object that is lazily deserialized from the serialized Source string. Its
 * PropertyChanged handler writes it back to Source, refreshes the transform's generated
 * description and discards the cached match list, so patterns are rebuilt on the next evaluation.
 */
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.Properties;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Linq;
using Alrora.Share;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alrora.Device
{
    [DataContract]
    public class SegmentFilterFunction : NotifyBase, ITransformFunction
    {
        public SegmentFilterFunction(Transform transform)
        {
            Transform = transform;
        }
        Transform mTransform;
        public Transform Transform
        {
            get
            {
                return mTransform;
            }
            set
            {
                if (mTransform != value) { mTransform = value; RaisePropertyChanged("Transform"); }
            }
        }

        public string Description
        {
            get
            {
                return "Allows you to include or exclude specific message segments.";
            }
        }

        public bool SetsTargetPath
        {
            get { return false; }
        }

        /// <summary>
        /// The target path is ignored, in line with SetsTargetPath returning false; the new
        /// instance starts with no Source and so with a default configuration.
        /// </summary>
        public ITransformFunction CreateNew(Transform transform, HL7Path? targetPath)
        {
            return new SegmentFilterFunction(transform);
        }

        public object Editor
        {
            get
            {
                // Each access builds a new editor instance bound to this function.
                return new Alrora.Device.TransformBase.Editors.SegmentFilterEditor(this);
            }
        }

        object mPopupEditor; // object so the class loads without WPF
        public object PopupEditor
        {
            get
            {
                // The popup is looked up on a freshly created editor and cached. If the resource
                // is missing or not a FrameworkElement, the cache stays null and the next access
                // builds another editor and tries again.
                return mPopupEditor ?? (mPopupEditor = ((FrameworkElement)Editor).Resources["PopupEditor"] as FrameworkElement);
            }
        }

        string mSource;
        [DataMember]
        public string Source
        {
            get
            {
                return mSource;
            }
            set
            {
                if (mSource != value) { mSource = value; RaisePropertyChanged("Source"); }
            }
        }

        public string Name
        {
            get
            {
                return "Segment Filter";
            }
        }

        public object Icon
        {
            get
            {
                // A new Image is created on every access, so callers do not share one visual
                // element.
                var image = new Image();
                image.Source = new BitmapImage(new Uri("pack://application:,,,/Alrora.Device;component/Images/SegmentFilter.png", UriKind.RelativeOrAbsolute));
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
            HL7Message hl7Message = context.GetAsHL7Message();

            // With IncludeSegments true and patterns PID and OBX, a message of MSH, PID, OBX and
            // NTE keeps only PID and OBX, so MSH is removed as well. With it false, only PID and
            // OBX are removed.
            if (FilterConfig.IncludeSegments)
            {
                hl7Message.Segments.Remove(x => !ShouldInclude(x.SegmentName));
            }
            else
            {
                hl7Message.Segments.Remove(x => ShouldInclude(x.SegmentName));
            }

            return null;
        }

        List<SegmentMatchWrapper> mSegmentMatchList;
        bool ShouldInclude(string segmentName)
        {
            // The match list is built once and reused across evaluations until a configuration
            // change resets it to null.
            if (mSegmentMatchList == null)
                mSegmentMatchList = new List<SegmentMatchWrapper>(FilterConfig.Segments.Select(x => new SegmentMatchWrapper(FormatPattern(x.SegmentName))));

            return mSegmentMatchList.Any(x => x.IsMatch(segmentName));
        }

        string FormatPattern(string segmentName)
        {
            // Only letters, digits and '*' survive, so " P-ID* " becomes "PID*".
            var builder = new StringBuilder(segmentName.Length);
            foreach (var c in segmentName)
            {
                if (char.IsLetterOrDigit(c) || c == '*')
                    builder.Append(c);
            }
            return builder.ToString();
        }

        Exception mValidationError;
        public Exception ValidationError
        {
            get
            {
                return mValidationError;
            }
            set
            {
                if (mValidationError != value) { mValidationError = value; RaisePropertyChanged("ValidationError"); }
            }
        }

        SegmentFilterConfiguration mFilterConfig;
        public SegmentFilterConfiguration FilterConfig
        {
            get
            {
                if (mFilterConfig == null)
                {
                    // The handler is attached only here, when the configuration is first created,
                    // so it is subscribed once per instance.
                    mFilterConfig = Source == null ? new SegmentFilterConfiguration() : Serialization.Deserialize<SegmentFilterConfiguration>(Source);
                    mFilterConfig.PropertyChanged += (s, e) =>
                    {
                        Source = Serialization.Serialize(mFilterConfig, false);
                        UpdateDescription();
                        mSegmentMatchList = null;
                    };
                }
                return mFilterConfig;
            }
        }

        void UpdateDescription()
        {
            // A blank description, or one wrapped in braces as this method produces, is
            // regenerated. Any other text is left untouched.
            if (string.IsNullOrWhiteSpace(Transform.Description) || (Transform.Description.StartsWith("{") && Transform.Description.EndsWith("}")))
            {
                // The doubled braces emit literal braces, giving text such as "{Exclude X
                // Segment(s)}", where X is SegmentsString.
                Transform.Description = string.Format("{{{0}{1} Segment(s)}}",
                    FilterConfig.IncludeSegments ? "Include only " : "Exclude ",
                    FilterConfig.SegmentsString);
            }
        }

        RelayCommand mSetIncludeCommand;
        public ICommand SetIncludeCommand
        {
            get
            {
                // The parameter's text must parse as a boolean, ignoring case, such as "True" or
                // "false". Other text throws FormatException, and a null parameter fails at
                // ToString.
                return mSetIncludeCommand ?? (mSetIncludeCommand = new RelayCommand(x => FilterConfig.IncludeSegments = bool.Parse(x.ToString()), x => true));
            }
        }
    }
}
