/*
 * Holds the shared configuration of a set of transforms: tracked transform and map table
 * collections, a custom code configuration, and runtime lists of custom functions and categories.
 * Each serialized collection is created lazily on first read, and its handlers are wired at that
 * moment. Member changes are forwarded as notifications on this object only when they are plain or
 * marked MakesChannelDirty. Adding a transform sets its Configuration back to this object. The
 * reference update methods delegate to the custom code configuration.
 */
using Alrora.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Alrora.Device
{
    [DataContract]
    public class TransformBaseConfiguration : NotifyBase, Alrora.Core.ICustomCodeDeviceConfiguration
    {
        [DataMember]
        public Tracker<Transform> Transforms
        {
            get
            {
                if (_Transforms == null)
                {
                    _Transforms = new Tracker<Transform>();
                    _Transforms.MemberPropertyChanged += new PropertyChangedEventHandler(Transform_PropertyChanged);
                    // This reads the Transforms property rather than the field. _Transforms is
                    // already assigned at this point, so the getter does not re-enter this branch.
                    this.Transforms.CollectionChanged += Transform_CollectionChanged;
                }
                    

                return _Transforms;
            }
        }
        private Tracker<Transform> _Transforms;

        [DataMember]
        public WPFCustomCodeControlConfiguration CustomCodeConfiguration
        {
            get 
            {
                if (_CustomCodeConfiguration == null)
                {
                    _CustomCodeConfiguration = new WPFCustomCodeControlConfiguration();
                    // Changes from the custom code configuration are forwarded through
                    // CustomCodeConfiguration_PropertyChanged, which passes the original event
                    // args on.
                    _CustomCodeConfiguration.PropertyChanged += new PropertyChangedEventHandler(CustomCodeConfiguration_PropertyChanged);
                }
                return _CustomCodeConfiguration;
            }
        }

        public void UpdateReference(string toAssemblyName, Guid fromPluginKey, Guid toPluginKey)
        {
            // This and the next two methods only delegate to CustomCodeConfiguration, creating it
            // first if needed.
            CustomCodeConfiguration.UpdateReference(toAssemblyName, fromPluginKey, toPluginKey);
        }

        public void UpgradeInternalReferences(System.Collections.Generic.Dictionary<Guid, string> pluginClassNames)
        {
            CustomCodeConfiguration.UpgradeInternalReferences(pluginClassNames);
        }

        public void UpdateInternalReferences(System.Collections.Generic.List<System.Reflection.AssemblyName> references)
        {
            CustomCodeConfiguration.UpdateInternalReferences(references);
        }
        private WPFCustomCodeControlConfiguration _CustomCodeConfiguration;

        [DataMember]
        public Tracker<MapTable> MapTables
        {
            get
            {
                if (_MapTables == null)
                {
                    _MapTables = new Tracker<MapTable>();
                    _MapTables.MemberPropertyChanged += new PropertyChangedEventHandler(MapTable_PropertyChanged);
                    this._MapTables.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_MapTables_CollectionChanged);
                }

                return _MapTables;
            }
        }
        private Tracker<MapTable> _MapTables;
        
        /// <summary>
        /// The setter hands the instance a ToList snapshot of MapTables. Tables added or removed
        /// later are not seen by the instance until this setter runs again.
        /// </summary>
        public BaseCustomFunctions CustomClassInstance
        {
            get { return _CustomClassInstance; }
            set 
            {
                this._CustomClassInstance = value;

                if (this._CustomClassInstance != null)
                    this._CustomClassInstance.MapTables = this.MapTables.ToList();                    
            }
        }
        private BaseCustomFunctions _CustomClassInstance;
        
        public ObservableCollection<CustomTransformFunction> CustomFunctions
        {
            // This list and the two category lists are not data members, so they start empty after
            // deserialization and are filled at runtime.
            get { return _CustomFunctions ?? (_CustomFunctions = new ObservableCollection<CustomTransformFunction>()); }
        }
        private ObservableCollection<CustomTransformFunction> _CustomFunctions;

        public ObservableCollection<FunctionCategory> FunctionCategories
        {
            get { return _FunctionCategories ?? (_FunctionCategories = new ObservableCollection<FunctionCategory>()); }
        }
        private ObservableCollection<FunctionCategory> _FunctionCategories;

        public ObservableCollection<FunctionCategory> BooleanFunctionCategories
        {
            get { return _BooleanFunctionCategories ?? (_BooleanFunctionCategories = new ObservableCollection<FunctionCategory>()); }
        }
        private ObservableCollection<FunctionCategory> _BooleanFunctionCategories;

        void Transform_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A plain PropertyChangedEventArgs always passes through. An
            // EldetorPropertyChangedEventArgs is dropped unless MakesChannelDirty is set.
            EldetorPropertyChangedEventArgs args = e as EldetorPropertyChangedEventArgs;

            if (args != null && !args.MakesChannelDirty)
                return;

            RaisePropertyChanged(e.PropertyName, true);
        }

        void Transform_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions set the back-reference. Items arriving through Replace or Reset do
            // not get Configuration from here. Every action, however, raises "Transforms".
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (Transform t in e.NewItems.Cast<Transform>())
                    t.Configuration = this;
            }

            this.RaisePropertyChanged("Transforms");
        }

        void CustomCodeConfiguration_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            EldetorPropertyChangedEventArgs args = e as EldetorPropertyChangedEventArgs;

            if (args != null && !args.MakesChannelDirty)
                return;

            // Unlike the other handlers, this passes the original args object on instead of
            // re-raising by name with true.
            RaisePropertyChanged(e);
        }

        void MapTable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            EldetorPropertyChangedEventArgs args = e as EldetorPropertyChangedEventArgs;

            if (args != null && !args.MakesChannelDirty)
                return;

            RaisePropertyChanged(e.PropertyName, true);
        }

        void _MapTables_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("MapTables");
        }

    }
}
