/*
 * Holds one channel group as a serializable entity that raises PropertyChanged from every setter
 * and forms a tree through Parent, Children and their alias Tabs. BeginEdit takes a shallow
 * snapshot of itself and its tabs, then hooks its own PropertyChanged so that later changes set
 * IsDirty. CancelEdit restores from that snapshot and matches tabs by ChannelGroupKey; EndEdit
 * drops the snapshot. IsolationType is read from, and written into, the low four bits of the last
 * byte of ExecutionGroupKey, and the result is cached. UpdateFrom and CreateFrom copy fields from
 * another entity or from a ChannelGroupState through the same notifying setters.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Alrora.Core;

namespace Alrora.Share.Entity
{
	/// <summary>
	/// IsReference=true makes the data contract serializer keep object identity, so the Parent and
	/// Children cycle serializes as references instead of recursing. Only [DataMember] members are
	/// in the contract, so the UI and edit state below are not.
	/// </summary>
	[DataContract(IsReference=true)]
	[Serializable]
	public class ChannelGroup : INotifyPropertyChanged, IEditableObject
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Every setter ends up here, and the handler that BeginEdit adds listens to this same
		/// event, so most names raised here mark the group dirty.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#region Fields
		private Guid _channelGroupKey;
		private Guid? _parentKey;
		private Guid _applicationServerKey;
		private Guid _repositoryKey;
		private Guid _executionGroupKey;
		private Int32 _sequence ;
		private String _name;
		private String _keywords ;
		private String _description ;
		private Guid? _noteKey;
		private String _processInfo;
		private Boolean _isDeleted;
		private Byte[] _rowversion ;
		private DateTime _createdDateTime;
		private DateTime _modifiedDateTime;

		// Navigation Properties
		private ObservableCollection<Channel> _channels = new ObservableCollection<Channel>();
		private ObservableCollection<ChannelGroup> _children = new ObservableCollection<ChannelGroup>();
		private ApplicationServer _applicationServer;
		private ChannelGroup _parent=null;
		private Note _note;
		private Repository _repository;
		#endregion

		#region Primitive Properties

		[DataMember]
		public Guid ChannelGroupKey
		{
	    	get 
			{ 
				return _channelGroupKey; 
			}
	    	set 
			{ 
				// Each setter raises its event only when the value really changes, so assigning
				// the same value again does not mark the group dirty.
				if(value != _channelGroupKey)
		        { 
					_channelGroupKey = value; 
					OnPropertyChanged("ChannelGroupKey"); 
				}
			}
		}

		
		[DataMember]
		public Guid? ParentKey
		{
	    	get 
			{ 
				return _parentKey; 
			}
	    	set 
			{ 
				if(value != _parentKey)
		        { 
					_parentKey = value; 
					OnPropertyChanged("ParentKey"); 
				}
			}
		}

		
		[DataMember]
		public Guid ApplicationServerKey
		{
	    	get 
			{ 
				return _applicationServerKey; 
			}
	    	set 
			{ 
				if(value != _applicationServerKey)
		        { 
					_applicationServerKey = value; 
					OnPropertyChanged("ApplicationServerKey"); 
				}
			}
		}


		[DataMember]
		public Guid RepositoryKey
		{
			get
			{
				return _repositoryKey;
			}
			set
			{
				if (value != _repositoryKey)
				{
					_repositoryKey = value;
					OnPropertyChanged("RepositoryKey");
				}
			}
		}
		
		[DataMember]
		public Guid ExecutionGroupKey
		{
	    	get 
			{ 
				return _executionGroupKey; 
			}
	    	set 
			{ 
				if(value != _executionGroupKey)
		        { 
					_executionGroupKey = value; 
					// Clears the cached IsolationType so that the next read works it out again
					// from the new key.
					m_IsolationType = null;
					OnPropertyChanged("ExecutionGroupKey"); 
				}
			}
		}

		
		[DataMember]
		public Int32 Sequence
		{
	    	get 
			{ 
				return _sequence; 
			}
	    	set 
			{ 
				if(value != _sequence)
		        { 
					_sequence = value; 
					OnPropertyChanged("Sequence"); 
				}
			}
		}

		
		[DataMember]
		public String Name
		{
	    	get 
			{ 
				return _name; 
			}
	    	set 
			{ 
				// String != compares contents, so an equal string in a different instance raises
				// no event.
				if(value != _name)
		        { 
					_name = value; 
					OnPropertyChanged("Name"); 
				}
			}
		}

		
		[DataMember]
		public String Keywords
		{
	    	get 
			{ 
				return _keywords; 
			}
	    	set 
			{ 
				if(value != _keywords)
		        { 
					_keywords = value; 
					OnPropertyChanged("Keywords"); 
				}
			}
		}

		
		[DataMember]
		public String Description
		{
	    	get 
			{ 
				return _description; 
			}
	    	set 
			{ 
				if(value != _description)
		        { 
					_description = value; 
					OnPropertyChanged("Description"); 
				}
			}
		}

		
		[DataMember]
		public Guid? NoteKey
		{
	    	get 
			{ 
				return _noteKey; 
			}
	    	set 
			{ 
				if(value != _noteKey)
		        { 
					_noteKey = value; 
					OnPropertyChanged("NoteKey"); 
				}
			}
		}

		
		[DataMember]
		public String ProcessInfo
		{
	    	get 
			{ 
				return _processInfo; 
			}
	    	set 
			{ 
				if(value != _processInfo)
		        { 
					_processInfo = value; 
					OnPropertyChanged("ProcessInfo"); 
				}
			}
		}


		[DataMember]
		public Boolean IsDeleted
		{
	    	get 
			{ 
				return _isDeleted; 
			}
	    	set 
			{ 
				if(value != _isDeleted)
		        { 
					_isDeleted = value; 
					OnPropertyChanged("IsDeleted"); 
				}
			}
		}

		
		[DataMember]
		public Byte[] Rowversion
		{
	    	get 
			{ 
				return _rowversion; 
			}
	    	set 
			{ 
				// Arrays are compared by reference here, so a new array with the same bytes still
				// counts as a change.
				if(value != _rowversion)
		        { 
					_rowversion = value; 
					OnPropertyChanged("Rowversion"); 
				}
			}
		}

		
		[DataMember]
		public DateTime CreatedDateTime
		{
	    	get 
			{ 
				return _createdDateTime; 
			}
	    	set 
			{ 
				if(value != _createdDateTime)
		        { 
					_createdDateTime = value; 
					OnPropertyChanged("CreatedDateTime"); 
				}
			}
		}

		
		[DataMember]
		public DateTime ModifiedDateTime
		{
	    	get 
			{ 
				return _modifiedDateTime; 
			}
	    	set 
			{ 
				if(value != _modifiedDateTime)
		        { 
					_modifiedDateTime = value; 
					OnPropertyChanged("ModifiedDateTime"); 
				}
			}
		}

		#endregion

		#region Navigation Properties

		[DataMember]
		public virtual ApplicationServer ApplicationServer
		{
	    	get 
			{ 
				return _applicationServer; 
			}
	    	set 
			{ 
				// Navigation setters also compare references, so an equal but distinct object
				// counts as a change.
				if(!ReferenceEquals(_applicationServer, value))
		        { 
					_applicationServer = value; 
					OnPropertyChanged("ApplicationServer"); 
				}
			}
		}
		

		[DataMember]
		public virtual ObservableCollection<Channel> Channels
		{
			get 
			{ 
				return _channels; 
			}
	    	set 
			{ 
				if(!ReferenceEquals(_channels, value))
		        { 
					_channels = value; 
					OnPropertyChanged("Channels"); 
				}
			}
		}
		

		[DataMember]
		public virtual ObservableCollection<ChannelGroup> Children
		{
			get 
			{ 
				return _children; 
			}
	    	set 
			{ 
				if(!ReferenceEquals(_children, value))
		        { 
					_children = value; 
					OnPropertyChanged("Children"); 
				}
			}
		}
		

		[DataMember]
		public virtual ChannelGroup Parent
		{
	    	get 
			{ 
				return _parent; 
			}
	    	set 
			{ 
				// Setting Parent does not add this group to the parent's Children. Its event is
				// also one of the names that BeginEdit's handler leaves out of dirty tracking.
				if(!ReferenceEquals(_parent, value))
		        { 
					_parent = value; 
					OnPropertyChanged("Parent"); 
				}
			}
		}
		

		[DataMember]
		public virtual Note Note
		{
	    	get 
			{ 
				return _note; 
			}
	    	set 
			{ 
				if(!ReferenceEquals(_note, value))
		        { 
					_note = value; 
					OnPropertyChanged("Note"); 
				}
			}
		}
		

		[DataMember]
		public virtual Repository Repository
		{
			get 
			{ 
				return _repository; 
			}
	    	set 
			{ 
				if(!ReferenceEquals(_repository, value))
		        { 
					_repository = value; 
					OnPropertyChanged("Repository"); 
				}
			}
		}

		#endregion

		#region Constructors
		public ChannelGroup()
		{
			// Goes through the setter so the isolation cache stays cleared. For this key,
			// IsolationType then reads as DefaultProcess.
			ExecutionGroupKey = VelreVanDefaults.DefaultExecutionGroup;
		}
		#endregion

        /// <summary>
        /// Tabs returns the same collection instance as Children, so adding or removing tabs
        /// changes Children.
        /// </summary>
        public ObservableCollection<ChannelGroup> Tabs
        {
            get { return Children; }
        }


		public Boolean IsDefaultGroup
		{
			get { return ChannelGroupKey == VelreVanDefaults.DefaultGroup; }
		}

		public Boolean IsAllGroup
		{
			get { return ChannelGroupKey == VelreVanDefaults.AllGroup; }
		}

		public Boolean IsSystemGroup
		{
			get { return ChannelGroupKey == VelreVanDefaults.SystemGroup; }
		}

        bool m_IsLast;
        public bool InternalIsLast
        {
            get { return m_IsLast; }
            set
            {
                if (m_IsLast != value)
                {
                    m_IsLast = value;
                    OnPropertyChanged("InternalIsLast");
                }
            }
        }

        bool m_IsFirstTab;
        public bool IsFirstTab
        {
            get { return m_IsFirstTab; }
            set
            {
                if (m_IsFirstTab != value)
                {
                    m_IsFirstTab = value;
                    OnPropertyChanged("IsFirstTab");
                }
            }
        }

        /// <summary>
        /// After BeginEdit, raising "Note" sets IsDirty and makes the handler watch the current
        /// Note again.
        /// </summary>
        public void RaiseNoteChanged()
        {
            OnPropertyChanged("Note");
        }

        public bool IsAllTab
        {
            get
            {
                return ChannelGroupKey == VelreVanDefaults.AllTab;
            }
        }

        ConnectorLine m_ConnectorLine;

        #region tricks!
        public ConnectorLine ConnectorLine
        {
            get
            {
                // The ConnectorLine is created on first read and then reused for the life of this
                // instance.
                return m_ConnectorLine ?? (m_ConnectorLine = new ConnectorLine());
            }
        }
        #endregion


        bool m_IsSelected;

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected !=value )
                {
                    m_IsSelected = value;
                    OnPropertyChanged("IsSelected"); 
                }
            }
        }

        bool m_IsHighlighted;

        public bool IsHighlighted
        {
            get { return m_IsHighlighted; }
            set
            {
                if (m_IsHighlighted != value)
                {
                    m_IsHighlighted = value;
                    OnPropertyChanged("IsHighlighted");
                }
            }
        }

        // snapshot
        bool m_IsPropChangedHooked;
        ChannelGroup m_Original;
        List<ChannelGroup> m_OriginalTabs; 
        Note m_WatchingNote;

        /// <summary>
        /// UpdateFrom copies only the fields it lists into the snapshot. Keywords, IsDeleted,
        /// Rowversion, the timestamps and the navigation references other than Note are therefore
        /// not restored by CancelEdit.
        /// </summary>
        public void BeginEdit()
        { 
            m_Original = new ChannelGroup();
            m_Original.UpdateFrom(this); // shallow copy
            if (Note != null) Note.BeginEdit();

            m_OriginalTabs = new List<ChannelGroup>(Tabs);
            // Every current tab takes its own snapshot, so CancelEdit on a tab can restore that
            // tab's fields as well.
            m_OriginalTabs.ForEach(a => a.BeginEdit());

            // The hook is added only once per instance, so calling BeginEdit again adds no second
            // handler. Changes made before the first BeginEdit never set IsDirty.
            if (!m_IsPropChangedHooked)
            {
                this.PropertyChanged += (a, b) => 
                {
                    if (b.PropertyName != "IsDirty" &&
                        b.PropertyName != "IsNew" &&
                        b.PropertyName != "IsSelected" &&
                        b.PropertyName != "IsHighlighted" &&
                        b.PropertyName != "Parent" &&
                        b.PropertyName != "InternalIsLast")
                        IsDirty = true;
                    if (b.PropertyName == "Note")
                        MaybeAttachNote(Note);                    
                };
                if (Note != null)
                    MaybeAttachNote(Note);
                m_IsPropChangedHooked = true;
            }
        }

        /// <summary>
        /// Unsubscribes from the note being watched before subscribing to the current Note, so a
        /// replaced note stops forwarding its changes. Callers pass the current Note.
        /// </summary>
        void MaybeAttachNote(Note a)
        {
            if (m_WatchingNote != null)
            {
                m_WatchingNote.PropertyChanged -= MaybeAttachNote;
            }

            if (a == null)
                return;

            Note.PropertyChanged += MaybeAttachNote;
            m_WatchingNote = Note;
        }
        /// <summary>
        /// Forwards a change in the note as dirtiness and raises the note's property name on this
        /// group. That raised event also goes through the BeginEdit handler.
        /// </summary>
        void MaybeAttachNote(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
            OnPropertyChanged(e.PropertyName);
        }

        public void CancelEdit()
        {
            // If BeginEdit was never called, m_Original is null and UpdateFrom returns without
            // changes, and tab restoring is skipped.
            UpdateFrom(m_Original);
            // This cancels edits on the Note that UpdateFrom just restored from the snapshot.
            if (Note != null)
                Note.CancelEdit(); // also cancel any Note modifications
            if (m_OriginalTabs != null)
                CancelEdit(m_OriginalTabs);
            // Runs after matching, so tabs added back from the snapshot also restore their own
            // snapshots.
            Tabs.ForEach(a => a.CancelEdit());
            m_Original = null;
            m_OriginalTabs = null;
            // IsDirty is cleared last because the restoring setters above raise PropertyChanged,
            // which the BeginEdit handler turns into IsDirty = true.
            IsDirty = false;
        }

        /// <summary>
        /// True only between BeginEdit and the next CancelEdit or EndEdit.
        /// </summary>
        public bool HasSnapshot
        {
            get { return m_Original != null; }
        }

        /// <summary>
        /// Matches tabs by key only. For example, snapshot {A,B} against current {B,C} adds A and
        /// removes C, giving {B,A}. The current B instance is kept, and tabs added back go after
        /// the existing ones, so the original order is not rebuilt.
        /// </summary>
        void CancelEdit(List<ChannelGroup> a)
        {
            Tabs.AddRange(a.Except(Tabs, new ChannelGroupKeyComparer()));
            // ToList fixes the set to remove before Tabs itself is changed.
            Tabs.Remove(Tabs.Except(a, new ChannelGroupKeyComparer()).ToList());
        }

        /// <summary>
        /// Commits by dropping the snapshot. The PropertyChanged hook stays, so later changes still
        /// set IsDirty.
        /// </summary>
        public void EndEdit()
        {
            m_Original = null; // just cancel it
            m_OriginalTabs = null;
            if (Note != null)
                Note.EndEdit();
            IsDirty = false;
            // Committing also marks the group as no longer new.
            IsNew = false;
        }

        bool m_IsNew;
        public bool IsNew
        {
            get { return m_IsNew; }
            set
            {
                if (m_IsNew != value)
                {
                    m_IsNew = value;
                    OnPropertyChanged("IsNew"); 
                }
            }
        }

        bool m_IsDirty;
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    OnPropertyChanged("IsDirty"); 
                }
            }
        }


        #region IsolationType
        /// <summary>
        /// The default key maps to DefaultProcess. Any other key is judged by the low four bits of
        /// the last byte of ToByteArray: a last byte of 0x3F gives 0xF, so x86, and 0x30 gives 0,
        /// so x64.
        /// </summary>
        public static IsolationType GetIsolationTypeFromGuid(Guid executionGroupKey)
        {
            if (executionGroupKey == VelreVanDefaults.DefaultExecutionGroup)
                return IsolationType.DefaultProcess;
            var b= executionGroupKey.ToByteArray();
            if ((b[b.Length - 1] & 0xF) != 0x0) 
                return IsolationType.x86;
            return IsolationType.x64;
        }

        IsolationType? m_IsolationType;

        public IsolationType IsolationType
        {
            get
            {
                // The value is worked out from ExecutionGroupKey once and then cached. A later
                // change to ExecutionGroupKey, such as from UpdateFrom, resets this cache.
                if (m_IsolationType == null)
                    m_IsolationType = GetIsolationTypeFromGuid(ExecutionGroupKey);
                // Until first read, or after ExecutionGroupKey changes, the cache is null, so this
                // line always sees a value.
                return m_IsolationType.Value;
            }
            set
            {
                // The check is against the nullable cache, so if the cache is empty even an equal
                // value goes through the whole setter.
                if (m_IsolationType!=value)
                {
                    m_IsolationType = value;
                    // The IsolationType event is raised before ExecutionGroupKey changes, so
                    // listeners see the new type while the key is still the old one.
                    OnPropertyChanged("IsolationType");
                    if (value == IsolationType.DefaultProcess)
                    {
                        ExecutionGroupKey = VelreVanDefaults.DefaultExecutionGroup;
                        return;
                    }
                    // The new key is built from ChannelGroupKey, not from the current
                    // ExecutionGroupKey, so each group gets its own execution key.
                    var b = ChannelGroupKey.ToByteArray();
                    var w=b[b.Length-1] ;
                    // x86 sets the low four bits and any other value clears them. For a last byte
                    // of 0xA2, x86 gives 0xAF and x64 gives 0xA0, which GetIsolationTypeFromGuid
                    // reads back as the same type.
                    b[b.Length - 1] = value == IsolationType.x86 ? (byte)(w | 0xF) : (byte)(w & 0xF0);
                    // This setter clears the cache again, so the next read works the type out from
                    // the new key.
                    ExecutionGroupKey = new Guid(b);
                }
            }
        }
        #endregion

        #region Clone-ish methods
		/// <summary>
		/// Returns without changes on null, which lets CancelEdit run safely without a snapshot.
		/// Each field goes through its notifying setter, so after BeginEdit a copy that changes
		/// anything sets IsDirty.
		/// </summary>
		public void UpdateFrom(ChannelGroup channelGroupEntity)
		{
            if (channelGroupEntity == null) 
                return;
			Name = channelGroupEntity.Name;
			ChannelGroupKey = channelGroupEntity.ChannelGroupKey;
            InternalIsLast = channelGroupEntity.InternalIsLast;
			Sequence = channelGroupEntity.Sequence;
            ParentKey = channelGroupEntity.ParentKey;
			RepositoryKey = channelGroupEntity.RepositoryKey;
			ExecutionGroupKey = channelGroupEntity.ExecutionGroupKey;
			ApplicationServerKey = channelGroupEntity.ApplicationServerKey;
			NoteKey = channelGroupEntity.NoteKey;
            // Calls the private list overload, not the public CancelEdit, to match this group's
            // tabs by key to the source's tabs. ToList copies the source's tabs before matching.
            CancelEdit(channelGroupEntity.Tabs.ToList());
            Note = channelGroupEntity.Note; 
			Description = channelGroupEntity.Description;
			ProcessInfo = channelGroupEntity.ProcessInfo;
		}

        /// <summary>
        /// Refreshes this group from stored state. A dirty group keeps its Name, so a rename that
        /// is not yet saved is not overwritten.
        /// </summary>
        public void UpdateFrom(ChannelGroupState channelGroupState, bool suppressDirtyStateChange = false)
        {
            if (channelGroupState == null)
                return;
            var wasDirty = IsDirty;
            if (!wasDirty)
                Name = channelGroupState.Name;
            NoteKey = channelGroupState.NoteKey;
            ChannelGroupKey = channelGroupState.ChannelGroupKey;
            Sequence = channelGroupState.Sequence;
            ParentKey = channelGroupState.ParentKey;
            RepositoryKey = channelGroupState.RepositoryKey;
            ExecutionGroupKey = channelGroupState.ExecutionGroupKey;
            ApplicationServerKey = channelGroupState.ApplicationServerKey;
            ProcessInfo = channelGroupState.ProcessInfo;
            // The setters above may have set IsDirty through the BeginEdit handler. For example, a
            // clean group whose key changes becomes dirty, and this line turns it back to clean.
            if (suppressDirtyStateChange)
                IsDirty = wasDirty;
        }

		/// <summary>
		/// Returns null for null input. The new instance has no edit hook yet, so it starts clean,
		/// with Description, Keywords and Note left at their defaults.
		/// </summary>
		public static ChannelGroup CreateFrom(ChannelGroupState channelGroupState)
		{
			if (channelGroupState == null)
				return null;

			// The initializer runs after the constructor, so ExecutionGroupKey from the state
			// replaces the default.
			ChannelGroup channelGroupEntity = new ChannelGroup
			{
				Name = channelGroupState.Name,
				NoteKey = channelGroupState.NoteKey,
				ChannelGroupKey = channelGroupState.ChannelGroupKey,
				Sequence = channelGroupState.Sequence,
				ParentKey = channelGroupState.ParentKey,
				RepositoryKey = channelGroupState.RepositoryKey,
				ExecutionGroupKey = channelGroupState.ExecutionGroupKey,
				ApplicationServerKey = channelGroupState.ApplicationServerKey,
				ProcessInfo = channelGroupState.ProcessInfo
			};
			return channelGroupEntity;
		}
        #endregion

        /// <summary>
        /// Treats two instances with the same ChannelGroupKey as one tab, which is what lets Except
        /// in the tab matching compare snapshot and current tabs. GetHashCode uses only the key,
        /// which keeps it in step with Equals.
        /// </summary>
        private class ChannelGroupKeyComparer : IEqualityComparer<ChannelGroup>
        {
            public bool Equals(ChannelGroup x, ChannelGroup y)
            {
                return x.ChannelGroupKey == y.ChannelGroupKey;
            }

            public int GetHashCode(ChannelGroup obj)
            {
                return obj.ChannelGroupKey.GetHashCode();
            }
        }
    }
}
