/*
 * Holds one channel's record as a serializable, change-notifying entity: keys, name, requested and
 * actual state codes, counters, timestamps, and references to its configuration, remote agent and
 * routes. Each setter raises PropertyChanged only when the new value differs from the stored one.
 * The constructor subscribes the object to its own event, so any change to either state code
 * string also announces DisplayState and IsStateMatched. RequestedState and ActualState are enum
 * views over those strings, parsed by GetChannelStateFromString. GetChannelWithoutConfig builds a
 * reduced copy without the counters, activity timestamps and navigation references.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Alrora.Core;

namespace Alrora.Integrator.Entity{
/// <summary>
/// IsReference = true makes DataContractSerializer write each object once and refer back to it, so
/// shared or circular references in a graph such as channel, routes and configuration keep their
/// identity.
/// </summary>
[DataContract(IsReference = true)]
[Serializable]
public class Channel : INotifyPropertyChanged{
	public event PropertyChangedEventHandler PropertyChanged;
	protected virtual void OnPropertyChanged(string propertyName)
	{
    	// The null check covers objects with no subscribers, including instances built without
    	// running the constructor (DataContractSerializer creates objects that way), where the
    	// self-subscription that raises DisplayState and IsStateMatched is absent.
    	if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	}

	#region Primitive Properties
	
	[DataMember]
	public System.Guid ChannelKey
	{
	    get { return _channelKey; }
	    set
	    {
	        // The != test means assigning the current value raises no event; for the string
	        // properties this compares content, and for the nullable ones a null and a value count
	        // as different.
	        if (_channelKey != value)
	        {
	            _channelKey = value;
	            OnPropertyChanged("ChannelKey");
	        }
	    }
	}
	private System.Guid _channelKey;
	
	[DataMember]
	public System.Guid RemoteAgentKey
	{
	    get { return _remoteAgentKey; }
	    set
	    {
	        if (_remoteAgentKey != value)
	        {
	            _remoteAgentKey = value;
	            OnPropertyChanged("RemoteAgentKey");
	        }
	    }
	}
	private System.Guid _remoteAgentKey;
	
	[DataMember]
	public string ChannelName
	{
	    get { return _channelName; }
	    set
	    {
	        if (_channelName != value)
	        {
	            _channelName = value;
	            OnPropertyChanged("ChannelName");
	        }
	    }
	}
	private string _channelName;
	
	[DataMember]
	public Nullable<System.Guid> ActiveChannelConfigurationKey
	{
	    get { return _activeChannelConfigurationKey; }
	    set
	    {
	        if (_activeChannelConfigurationKey != value)
	        {
	            _activeChannelConfigurationKey = value;
	            OnPropertyChanged("ActiveChannelConfigurationKey");
	        }
	    }
	}
	private Nullable<System.Guid> _activeChannelConfigurationKey;
	
	[DataMember]
	public Nullable<System.Guid> ConfigurationKeyAtRemoteAgent
	{
	    get { return _configurationKeyAtRemoteAgent; }
	    set
	    {
	        if (_configurationKeyAtRemoteAgent != value)
	        {
	            _configurationKeyAtRemoteAgent = value;
	            OnPropertyChanged("ConfigurationKeyAtRemoteAgent");
	        }
	    }
	}
	private Nullable<System.Guid> _configurationKeyAtRemoteAgent;
	
	[DataMember]
	public bool IsProduction
	{
	    get { return _isProduction; }
	    set
	    {
	        if (_isProduction != value)
	        {
	            _isProduction = value;
	            OnPropertyChanged("IsProduction");
	        }
	    }
	}
	private bool _isProduction;
	
	[DataMember]
	public string RequestedStateTypeCode
	{
	    get { return _requestedStateTypeCode; }
	    set
	    {
	        if (_requestedStateTypeCode != value)
	        {
	            _requestedStateTypeCode = value;
	            OnPropertyChanged("RequestedStateTypeCode");
	        }
	    }
	}
	private string _requestedStateTypeCode;
	
	[DataMember]
	public string ActualStateTypeCode
	{
	    get { return _actualStateTypeCode; }
	    set
	    {
	        if (_actualStateTypeCode != value)
	        {
	            _actualStateTypeCode = value;
	            OnPropertyChanged("ActualStateTypeCode");
	        }
	    }
	}
	private string _actualStateTypeCode;
	
	[DataMember]
	public int Queued
	{
	    get { return _queued; }
	    set
	    {
	        if (_queued != value)
	        {
	            _queued = value;
	            OnPropertyChanged("Queued");
	        }
	    }
	}
	private int _queued;
	
	[DataMember]
	public int Processed
	{
	    get { return _processed; }
	    set
	    {
	        if (_processed != value)
	        {
	            _processed = value;
	            OnPropertyChanged("Processed");
	        }
	    }
	}
	private int _processed;
	
	[DataMember]
	public int Errored
	{
	    get { return _errored; }
	    set
	    {
	        if (_errored != value)
	        {
	            _errored = value;
	            OnPropertyChanged("Errored");
	        }
	    }
	}
	private int _errored;
	
	[DataMember]
	public int AlertCount
	{
	    get { return _alertCount; }
	    set
	    {
	        if (_alertCount != value)
	        {
	            _alertCount = value;
	            OnPropertyChanged("AlertCount");
	        }
	    }
	}
	private int _alertCount;
	
	[DataMember]
	public Nullable<System.DateTime> LastQueuedDateTime
	{
	    get { return _lastQueuedDateTime; }
	    set
	    {
	        if (_lastQueuedDateTime != value)
	        {
	            _lastQueuedDateTime = value;
	            OnPropertyChanged("LastQueuedDateTime");
	        }
	    }
	}
	private Nullable<System.DateTime> _lastQueuedDateTime;
	
	[DataMember]
	public Nullable<System.DateTime> LastProcessedDateTime
	{
	    get { return _lastProcessedDateTime; }
	    set
	    {
	        if (_lastProcessedDateTime != value)
	        {
	            _lastProcessedDateTime = value;
	            OnPropertyChanged("LastProcessedDateTime");
	        }
	    }
	}
	private Nullable<System.DateTime> _lastProcessedDateTime;
	
	[DataMember]
	public Nullable<System.DateTime> LastErroredDateTime
	{
	    get { return _lastErroredDateTime; }
	    set
	    {
	        if (_lastErroredDateTime != value)
	        {
	            _lastErroredDateTime = value;
	            OnPropertyChanged("LastErroredDateTime");
	        }
	    }
	}
	private Nullable<System.DateTime> _lastErroredDateTime;
	
	[DataMember]
	public Nullable<System.DateTime> LastAlertDateTime
	{
	    get { return _lastAlertDateTime; }
	    set
	    {
	        if (_lastAlertDateTime != value)
	        {
	            _lastAlertDateTime = value;
	            OnPropertyChanged("LastAlertDateTime");
	        }
	    }
	}
	private Nullable<System.DateTime> _lastAlertDateTime;
	
	[DataMember]
	public bool IsDeleted
	{
	    get { return _isDeleted; }
	    set
	    {
	        if (_isDeleted != value)
	        {
	            _isDeleted = value;
	            OnPropertyChanged("IsDeleted");
	        }
	    }
	}
	private bool _isDeleted;
	
	[DataMember]
	public byte[] Rowversion
	{
	    get { return _rowversion; }
	    set
	    {
	        // For a byte array, != compares references, so assigning a new array with identical
	        // bytes still raises the event.
	        if (_rowversion != value)
	        {
	            _rowversion = value;
	            OnPropertyChanged("Rowversion");
	        }
	    }
	}
	private byte[] _rowversion;
	
	[DataMember]
	public Nullable<System.DateTime> ConfigurationModifiedDateTime
	{
	    get { return _configurationModifiedDateTime; }
	    set
	    {
	        if (_configurationModifiedDateTime != value)
	        {
	            _configurationModifiedDateTime = value;
	            OnPropertyChanged("ConfigurationModifiedDateTime");
	        }
	    }
	}
	private Nullable<System.DateTime> _configurationModifiedDateTime;
	
	[DataMember]
	public System.DateTime CreatedDateTime
	{
	    get { return _createdDateTime; }
	    set
	    {
	        if (_createdDateTime != value)
	        {
	            _createdDateTime = value;
	            OnPropertyChanged("CreatedDateTime");
	        }
	    }
	}
	private System.DateTime _createdDateTime;
	
	[DataMember]
	public System.DateTime ModifiedDateTime
	{
	    get { return _modifiedDateTime; }
	    set
	    {
	        if (_modifiedDateTime != value)
	        {
	            _modifiedDateTime = value;
	            OnPropertyChanged("ModifiedDateTime");
	        }
	    }
	}
	private System.DateTime _modifiedDateTime;

	#endregion
	
	#region Navigation Properties
	
	[DataMember]
	public virtual ChannelConfiguration ChannelConfiguration
	{
	    get { return _channelConfiguration; }
	    set
	    {
	        // Navigation properties compare by reference, so a different object that holds equal
	        // data still counts as a change.
	        if (!ReferenceEquals(_channelConfiguration, value))
	        {
	            _channelConfiguration = value;
	            OnPropertyChanged("ChannelConfiguration");
	        }
	    }
	}
	private ChannelConfiguration _channelConfiguration;
	
	[DataMember]
	public virtual RemoteAgent RemoteAgent
	{
	    get { return _remoteAgent; }
	    set
	    {
	        if (!ReferenceEquals(_remoteAgent, value))
	        {
	            _remoteAgent = value;
	            OnPropertyChanged("RemoteAgent");
	        }
	    }
	}
	private RemoteAgent _remoteAgent;
	
	[DataMember]
	public virtual ObservableCollection<Route> Routes
	{
	    get { return _routes; }
	    set
	    {
	        if (!ReferenceEquals(_routes, value))
	        {
	            _routes = value;
	            OnPropertyChanged("Routes");
	        }
	    }
	}
	private ObservableCollection<Route> _routes;

	#endregion

	public Channel()
	{
		// Routes starts as an empty collection, so code that runs after construction can add to it
		// without a null check.
		this.Routes = new ObservableCollection<Route>();
		// This handler links the raw state codes to the derived properties: setting either code
		// string directly, for example from a data load, announces DisplayState and IsStateMatched
		// as well, since neither has a setter of its own.
		this.PropertyChanged += ((object sender, PropertyChangedEventArgs e) => 
		{
		    if (e.PropertyName == "ActualStateTypeCode" || 
		        e.PropertyName == "RequestedStateTypeCode")
		    {
		        OnPropertyChanged("DisplayState");
	            OnPropertyChanged("IsStateMatched");
		    }
		});
	}

    /// <summary>
    /// Copies identity, name, flags, keys, state and creation/modification data. It leaves out
    /// ConfigurationKeyAtRemoteAgent, the four counters, the Last* timestamps, the navigation
    /// references, IsStateErrored and ExportedChannel. Rowversion is the same array instance, not a
    /// copy. Setting RequestedState on the fresh object always changes its null code, so the copy's
    /// StateChangedStamp becomes the current UTC time. The later RequestedStateTypeCode and
    /// ActualStateTypeCode assignments then restore the exact source strings, even when they did
    /// not parse.
    /// </summary>
    public Channel GetChannelWithoutConfig()
    {
        return new Channel()
        {
            ChannelKey = this.ChannelKey,
            RemoteAgentKey = this.RemoteAgentKey,
            ActiveChannelConfigurationKey = this.ActiveChannelConfigurationKey,
            ActualState = this.ActualState,
            ActualStateTypeCode = this.ActualStateTypeCode,
            ChannelName = this.ChannelName,
            ConfigurationModifiedDateTime = this.ConfigurationModifiedDateTime,
            CreatedDateTime = this.CreatedDateTime,
            IsDeleted = this.IsDeleted,
            IsProduction = this.IsProduction,
            ModifiedDateTime = this.ModifiedDateTime,
            RequestedState = this.RequestedState,
            RequestedStateTypeCode = this.RequestedStateTypeCode,
            Rowversion = this.Rowversion
        };
    }

    public ChannelState RequestedState
    {
        get
        {
            return GetChannelStateFromString(this.RequestedStateTypeCode);
        }
        set
        {
            // Enum ToString gives the member name, or the number as text for a value with no named
            // member, and that text becomes the stored code.
            string state = value.ToString();
            if (this.RequestedStateTypeCode != state)
            {
                // Setting the code string first also fires the constructor's handler, so listeners
                // receive DisplayState and IsStateMatched twice for one RequestedState change.
                this.RequestedStateTypeCode = state;
                OnPropertyChanged("RequestedState");
                OnPropertyChanged("DisplayState");
                OnPropertyChanged("IsStateMatched");

                // The stamp only moves when the state changes through this property. Writing
                // RequestedStateTypeCode directly, or setting ActualState, leaves it unchanged.
                StateChangedStamp = DateTime.UtcNow;
            }
        }
    }

    public ChannelState ActualState
    {
        get
        {    return GetChannelStateFromString(this.ActualStateTypeCode);
        }
        set
        {
            string state = value.ToString();
            if (this.ActualStateTypeCode != state)
            {
                this.ActualStateTypeCode = state;
                OnPropertyChanged("ActualState");
                OnPropertyChanged("DisplayState");
                OnPropertyChanged("IsStateMatched");
            }
        }
    }

    /// <summary>
    /// Enum.TryParse ignores its result here. A code that is null, empty or matches no member
    /// leaves cs at default(ChannelState), the member with value 0, so a bad code reads as that
    /// state and is not reported as an error. Numeric text such as "2" parses to the member with
    /// that value.
    /// </summary>
    public static ChannelState GetChannelStateFromString(string state)
    {
        ChannelState cs;
        Enum.TryParse<ChannelState>(state, out cs);
        return cs;
    }

    /// <summary>
    /// Shows the actual code when both codes agree. Otherwise it reports a transition from the
    /// requested code alone. For example, requested Running with actual Stopped gives Starting. Any
    /// other requested code, including null, gives Stopping. Two null codes return null.
    /// </summary>
    public string DisplayState
    {
        get
        {
            if (this.RequestedStateTypeCode == this.ActualStateTypeCode)
                return this.ActualStateTypeCode;

            if (this.RequestedStateTypeCode == ChannelStateStrings.Running)
                return ChannelStateStrings.Starting;

            return ChannelStateStrings.Stopping;
        }
    }

    public bool IsStateMatched
    {
        get
        {
            // This is an ordinal string comparison, so codes that differ only in case count as
            // mismatched, and two null codes count as matched.
            return this.RequestedStateTypeCode == this.ActualStateTypeCode;
        }
    }

    public override string ToString()
    {
        // Both states go through the enum parse, so an unrecognised code prints as the default
        // member name and not as the stored text.
        return String.Format("{0}, {1}, {2}, {3}",
            ChannelName,
            RequestedState,
            ActualState,
            ChannelKey);
    }

    /// <summary>
    /// This carries no DataMember attribute and raises no notification, so the stamp does not
    /// travel with serialized data and is changed only by the RequestedState setter or by direct
    /// assignment.
    /// </summary>
    public DateTime StateChangedStamp { get; set; }

    private bool m_IsStateErrored;
    /// <summary>
    /// IsStateErrored raises change notification but is not a DataMember, so it is not written by
    /// the data contract serializer and not copied by GetChannelWithoutConfig.
    /// </summary>
    public bool IsStateErrored {
        get { return m_IsStateErrored; }
        set
        {
            if (m_IsStateErrored != value)
            {
                m_IsStateErrored = value;
                OnPropertyChanged("IsStateErrored");
            }
        }
    }

    /// <summary>
    /// ExportedChannel has neither notification nor a DataMember attribute, so binding to it or
    /// serializing it through the data contract does not carry changes.
    /// </summary>
    public ExportedChannel ExportedChannel { get; set; }
}
}// end of namespace
