using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Share;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Alrora.Device {
	/// <summary>
	/// Allows you to include or exclude a set of segments
	/// </summary>
	[DataContract]
	public class SegmentFilterConfiguration : NotifyBase {

		bool includeSegments;
		Tracker<Hl7SegmentName> segments;
		bool swallowSegmentStringChange;
		bool swallowListChanges;
		string segmentsString;

		/// <summary>
		/// When true, we include the Segments, otherwise we exclude them.
		/// </summary>
		[DataMember]
		public bool IncludeSegments {
			get { return includeSegments; }
			set {
				if (includeSegments == value) return;
				includeSegments = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Include/Exclude are associated wth this list.
		/// </summary>
		[DataMember]
		public Tracker<Hl7SegmentName> Segments {
			get {
				if (segments == null) {
					segments = new Tracker<Hl7SegmentName>();
					segments.CollectionChanged += (e, i) => {
						RaisePropertyChanged(nameof(Segments));
						OnSegmentsChange();
					};
					segments.MemberPropertyChanged += (e, i) => {
						RaisePropertyChanged(i.PropertyName, true);
						OnSegmentsChange();
					};

				}
				return segments;
			}
		}

		/// <summary>
		/// Same as <see cref="Segments"/>, but just a strign version of it, comma separated
		/// </summary>
		public string SegmentsString {
			// Built lazily from Segments on first read and cached; after that the setter and
			// OnSegmentsChange keep it current, so the cache is never rebuilt from the list on its
			// own.
			get {
				if (segmentsString == null)
					segmentsString = Segments.Select(e => e.SegmentName).Stringify(", ");
				return segmentsString;
			}
			set {
				if (segmentsString == value) return;
				segmentsString = value;
				if (!swallowSegmentStringChange)
					OnSegmentsStringChange();
				RaisePropertyChanged(nameof(SegmentsString));
			}
		}

		void OnSegmentsChange() {
			try {
				if (swallowListChanges) return;
				// Assigning SegmentsString below would otherwise call OnSegmentsStringChange,
				// which clears and re-adds Segments and fires this handler again.
				swallowSegmentStringChange = true;
				SegmentsString = Segments.Select(e => e.SegmentName).Stringify(", ");
				RaisePropertyChanged("IncludeZSegments");
			} finally {
				swallowSegmentStringChange = false;
			}
		}

		/// <summary>
		/// Rebuilds Segments from the comma separated text; swallowListChanges stops each Add from
		/// rewriting SegmentsString while the user is still editing it.
		/// </summary>
		void OnSegmentsStringChange() {
			try {
				swallowListChanges = true;
				Segments.Clear();
				// An empty or whitespace string leaves Segments cleared, and the finally block
				// still resets the flag.
				if (string.IsNullOrWhiteSpace(SegmentsString)) return;
				// Empty pieces between commas are dropped, so "PID,,OBX" gives two entries; names
				// are trimmed one by one in the overload below.
				var segs = SegmentsString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				segs.ForEach(OnSegmentsStringChange);
				RaisePropertyChanged("IncludeZSegments");
			} finally {
				swallowListChanges = false;
			}
		}

		/// <summary>
		/// This is a special property which actually alters <see cref="Segments"/> to include or exclude the Z segments
		/// </summary>
		public bool IncludeZSegments {
			get {
				// The wildcard entry is stored as an ordinary segment name, so it also appears in
				// SegmentsString and Segments.
				return Segments.Any(e => e.SegmentName == "Z**");
			}
			set {
				var currently = Segments.Any(e => e.SegmentName == "Z**");
				// Adding or removing only when the state changes keeps a single wildcard entry in
				// the list.
				if (value == currently) return;
				if (value)
					Segments.Add(new Hl7SegmentName { SegmentName = "Z**" });
				else
					Segments.Remove(e => e.SegmentName == "Z**");
			}
		}

		void OnSegmentsStringChange(string segposs) {
			Segments.Add(new Hl7SegmentName {SegmentName = segposs.Trim() });
		}
		
	}

	[DataContract]
	public class Hl7SegmentName : NotifyBase {

        /// <summary>
        /// Name of the segment
        /// </summary>
		private string segmentName;

		[DataMember]
		public string SegmentName {
			get { return segmentName; }
			set {
				if (segmentName != value) {
					// Stored upper case, so "pid" and "PID" compare equal in the wildcard checks
					// and in SegmentMatchWrapper.
					segmentName = value.ToUpperInvariant();
					RaisePropertyChanged(nameof(SegmentName));
					RaisePropertyChanged("Description");
				}
			}
		}

		public string Description {
			get {
				if (string.IsNullOrWhiteSpace(SegmentName)) return string.Empty;
				// A name with a star is a pattern, not a standard segment, so no lookup is made
				// for it.
				if (SegmentName.Contains("*"))
					return string.Format("All segments which matches the '{0}' filter", SegmentName);
				var seg = HL7TransformV2Vm.HL7StandardInfo.GetSegment(SegmentName);
				if (seg != null)
					return seg.Name;
				return string.Empty;
			}
		}
	}

    /// <summary>
    /// Wraps <see cref="Hl7SegmentName"/> to make it easier to evaulate stuff for us
    /// </summary>
    public class SegmentMatchWrapper {

        readonly Regex regex;
        string segmentName;

        public SegmentMatchWrapper(string segmentName) {
            SegmentName = segmentName;
            if (segmentName.Contains("*")) {
                // Each star becomes a single-character regex wildcard, so "Z**" matches any name
                // starting with Z and two more characters. The pattern has no anchors, so it
                // matches anywhere inside a longer string, and the match is case sensitive, unlike
                // the plain comparison below.
                regex = new Regex(segmentName.Replace("*", "."), RegexOptions.Compiled);
            }
        }

        public string SegmentName { get => segmentName; internal set => segmentName = value; }


        public bool IsMatch(string segmentName) {
            if (regex != null)
                return regex.IsMatch(segmentName);
            // Names without a star need an exact match, ignoring case.
            return string.Compare(segmentName, SegmentName, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

    }

    /// <summary>
    /// This function moves messages to the error queue or the filtered queue
    /// </summary>
    [DataContract]
    public class MessageFilterFunction : NotifyBase, ITransformFunction {

        Transform transform;
        object popupEditor; // object so the class loads without WPF
        string source;
        Exception validationError;
        MessageFilterConfiguration filterConfig;

        public MessageFilterFunction(Transform transform) {
            Transform = transform;
        }

        /// <summary>
        /// This is the transform that we are going to support
        /// </summary>
        public Transform Transform {
            get { return transform; }
            set {
                if (transform == value) return;
                transform = value;
                RaisePropertyChanged(nameof(Transform));
            }
        }

        /// <summary>
        /// The description
        /// </summary>
        public string Description {
            get { return "Allows you to filter out messages meeting the given condition."; }
        }

        /// <summary>
        /// This is not a function that is allowed to set the target path
        /// </summary>
        public bool SetsTargetPath {
            get { return false; }
        }

        public ITransformFunction CreateNew(Transform transform, HL7Path? targetPath) {
            return new MessageFilterFunction(transform);
        }

        /// <summary>
        /// Creates a new editor for this function.
        /// </summary>
        public object Editor {
            get {
                return new TransformBase.Editors.MessageFilterEditor(this);
            }
        }

        /// <summary>
        /// The popup editor, taken from the resources of the editor
        /// </summary>
        public object PopupEditor {
            get { 
                // The popup comes from a fresh editor's resources and is cached, so later reads
                // return the same element even though Editor builds a new editor on every call.
                return popupEditor ?? (popupEditor = ((System.Windows.FrameworkElement)Editor).Resources["PopupEditor"] as System.Windows.FrameworkElement);
            }
        }

        /// <summary>
        /// We store our source as a serialized object which is a <see cref="MessageFilterConfiguration"/>
        /// </summary>
        [DataMember]
        public string Source {
            get { return source; }
            set {
                if (source == value) return;
                source = value;
                RaisePropertyChanged(nameof(Source));
            }
        }

        public string Name {
            get { return "Message Filter"; }
        }


        public object Icon {
            get {
                var ret = new System.Windows.Controls.Image();
                ret.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Alrora.Device;component/Images/FilterMessage.png", UriKind.RelativeOrAbsolute));
                return ret;
            }
        }


        public string Type {
            get => GetType().FullName;
        }

		public object Evaluate(IMessageContext context, int segmentRepeat, int fieldRepeat) {
			// The message is always filtered when this runs; any condition is assumed to have been
			// checked by the transform before Evaluate is called.
			context.FilterMessage(FilterConfig.MoveToErrorQueue, FilterConfig.Comment);
			return null;
		}

		public Exception ValidationError {
            get { return validationError; }
            set {
                if (validationError == value) return;
                validationError = value;
                RaisePropertyChanged(nameof(ValidationError));
            }
        }

        void UpdateDescription() {
            // Only an empty or automatically generated description is replaced
            if (string.IsNullOrWhiteSpace(Transform.Description) || (Transform.Description.StartsWith("{")) && Transform.Description.EndsWith("}")) {
                // The doubled braces escape to literal braces, giving for example "{Move to the
                // Error queue when 'x'}", which the test above recognises as generated next time.
                Transform.Description = string.Format("{{Move to the {0} queue when '{1}'}}", FilterConfig.MoveToErrorQueue ? "Error" : "Filtered", Transform.ConditionFunction.Source);
            }
        }
        

        public MessageFilterConfiguration FilterConfig {
            get {
                if(filterConfig == null) {
                    // With no stored Source a default configuration is used; it is only written
                    // back to Source once one of its properties changes.
                    filterConfig = Source == null ? new MessageFilterConfiguration() : Source.Deserialize<MessageFilterConfiguration>();
                    // Every change to the configuration reserializes it into Source, so Source
                    // stays the persisted form, and the generated description is refreshed.
                    filterConfig.PropertyChanged += delegate {
                        Source = filterConfig.Serialize(false);
                        UpdateDescription();
                    };
                }
                return filterConfig;
            }
        }

    }

    [DataContract]
    public class MessageFilterConfiguration : NotifyBase {

        bool moveToErrorQueue;

        /// <summary>
        /// Gets or sets a value indicating whether to move the messages which match to the error queue or the filtered queue agian
        /// </summary>
        [DataMember]
        public bool MoveToErrorQueue {
            get => moveToErrorQueue;
            set {
                if (moveToErrorQueue == value) return;
                moveToErrorQueue = value;
                RaisePropertyChanged();
            }
        }

        private string comment;

        /// <summary>
        /// Gets or sets the comment that should be given as part of the error processing
        /// </summary>
        [DataMember]
        public string Comment {
            get => comment;
            set {
                if (comment != value) {
                    comment = value;
                    RaisePropertyChanged();
                }
            }
        }
    }




}
