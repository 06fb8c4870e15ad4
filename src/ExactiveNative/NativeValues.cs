/*
 * Holds the instrument-wide settings for the ExactiveNative instrument type: fixed mass ranges,
 * resolution and AGC choices, collision-energy limits and which editor elements are visible. The
 * shared state lives in a PrometheusValues instance; this object takes its GlobalSettings from
 * that instance and relays its two change events to its own listeners. An instance built through
 * the public constructor keeps a backup taken at construction. GetStorageState compares the
 * current GlobalSettings with that backup to list method modifications and, when asked to reset,
 * copies the current state into the backup again. Segment settings are read and written only for
 * segment zero, through GlobalSettings and the toolbox's serializer.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Brimerel.MethodEditor.Exactive;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.Prometheus.Data;

namespace Brimerel.MethodEditor.ExactiveNative
{
    public class NativeValues : InstrumentValues, ICopyTo<NativeValues>
    {
        #region Definitions
        /// <summary>
        /// Collision energy is fixed to normalized mode. Both the mode and its default return this
        /// value, and the minimum and maximum getters return 10 and 200 whatever mode is asked for.
        /// </summary>
        internal const CollisionEnergyMode CollisionEnergyModeConst = CollisionEnergyMode.Normalized;
        internal const CollisionEnergyMode CollisionEnergyModeDefaultConst = CollisionEnergyMode.Normalized;
        internal const int NormalizedCollisionEnergyExperimentFractions = 1;
        internal const decimal NormalizedCollisionEnergyMinimumConst = 10M;
        internal const decimal NormalizedCollisionEnergyMaximumConst = 200M;

        internal const string InstrumentName = "ExactiveNative";
        #endregion

        #region Set-up
        /// <summary>
        /// Created on first read of Singleton, with no backup and null instrument properties.
        /// </summary>
        private static NativeValues m_singleton = null;

        /// <summary>
        /// Snapshot taken at construction and taken again when GetStorageState is asked to reset
        /// the Method type. It is null for instances built without createCopy, such as the
        /// Singleton and the backup itself.
        /// </summary>
        private NativeValues m_backup;

        /// <summary>
        /// Constructs the instrument class with declaration basics.
        /// </summary>
        /// <param name="createCopy">Creates a backup of current instrument setting.</param>
        /// <param name="prometheusValues">prometheusValues used to get the shared DLL settings such as LWD.</param>
        private NativeValues(bool createCopy, InstrumentProperties properties, 
            Brimerel.MethodEditor.Exactive.PrometheusValues prometheusValues) : base(properties)
        {
            PrometheusValues = prometheusValues;
            // When shared values are given, this object uses their GlobalSettings and subscribes
            // to both of their change events. Dispose and SetSegmentSettings remove these handlers
            // again.
            if (PrometheusValues != null)
            {
                GlobalSettings = PrometheusValues.GlobalSettings;
                PrometheusValues.IsolationWindowChanged += PrometheusValues_IsolationWindowChanged;
                PrometheusValues.MsxGroupElementMaximumChanged += PrometheusValues_MsxGroupElementMaximumChanged;
            }
            if (createCopy)
            {
                // Create a softcopy to fall back in case we need to cancel edit
                m_backup = new NativeValues(false, properties, 
                    prometheusValues == null ? null : new Brimerel.MethodEditor.Exactive.PrometheusValues(prometheusValues.SystemTemplatePath,prometheusValues.InstrumentProperties));
                // The backup is built without createCopy, so it has no backup of its own. It gets
                // a new PrometheusValues made from the same template path and properties, so later
                // edits to the shared instance do not reach it. CopyTo then fills it with the
                // current state.
                CopyTo(m_backup);
            }
        }

        /// <summary>
        /// Always takes a backup. The template path is assigned only after the private constructor,
        /// including its backup copy, has run.
        /// </summary>
        public NativeValues(string systemTemplatePath, InstrumentProperties properties, 
            Brimerel.MethodEditor.Exactive.PrometheusValues prometheusValues) :
            this(true, properties, prometheusValues)
        {
            SystemTemplatePath = systemTemplatePath;
        }

        /// <summary>
        /// Release all resources.
        /// </summary>
        /// <param name="disposeEvenManagedStuff">GC is about to occur.</param>
        protected override void Dispose(bool disposeEvenManagedStuff)
        {
            if (disposeEvenManagedStuff)
            {
                // Then try to release the backup
                if (m_backup != null)
                {
                    // Each release step has its own try block with an empty catch, so a failure in
                    // one step still lets the later steps and base.Dispose run.
                    try { m_backup.Dispose(); }
                    catch { }
                    m_backup = null;
                }

                // Release plug-in specific features
                if (PrometheusValues != null)
                {
                    try
                    {
                        // The handlers are removed before the shared values are disposed and the
                        // property is cleared.
                        PrometheusValues.IsolationWindowChanged -= PrometheusValues_IsolationWindowChanged;
                        PrometheusValues.MsxGroupElementMaximumChanged -= PrometheusValues_MsxGroupElementMaximumChanged;
                    }
                    catch { }
                    try { PrometheusValues.Dispose(); }
                    catch { }
                    PrometheusValues = null;
                }
            }

            base.Dispose(disposeEvenManagedStuff);
        }

        /// <summary>
        /// Copies to separate instance.
        /// </summary>
        /// <param name="o">The destination container.</param>
        public void CopyTo(NativeValues o)
        {
            // If this object has no PrometheusValues, the destination's is cleared too. Otherwise
            // the shared values are copied into the destination's own instance.
            if (PrometheusValues != null)
            {
                PrometheusValues.CopyTo(o.PrometheusValues);
            }
            else
            {
                o.PrometheusValues = null;
            }
            base.CopyTo(o);
            // After base.CopyTo, the destination's GlobalSettings is pointed at its own
            // PrometheusValues' settings, whatever the base copy assigned.
            if (o.PrometheusValues != null) o.GlobalSettings = o.PrometheusValues.GlobalSettings;
        }

        /// <summary>
        /// Relays the shared instance's event to listeners of this object; the handler below does
        /// the same for the element-maximum event.
        /// </summary>
        void PrometheusValues_IsolationWindowChanged(object sender, System.EventArgs e)
        {
            FireIsolationWindowChanged();
        }

        void PrometheusValues_MsxGroupElementMaximumChanged(object sender, System.EventArgs e)
        {
            FireMsxGroupElementMaximumChanged();
        }
        #endregion

        internal Brimerel.MethodEditor.Exactive.PrometheusValues PrometheusValues { get; set; }

        /// <summary>
        /// Singleton to the common experiment Setting. These are basically the overall voltages etc.
        /// </summary>
        public static NativeValues Singleton
        {
            get
            {
                // Built lazily on the shared PrometheusValues singleton and given an empty
                // template path. Later reads return the same instance.
                if (m_singleton == null)
                {
                    m_singleton = new NativeValues(false, null, Brimerel.MethodEditor.Exactive.PrometheusValues.Singleton);
                    m_singleton.SystemTemplatePath = "";
                }

                return m_singleton;
            }
        }

        #region InstrumentValues Members
        public override InstrumentType[] AcceptedTuneFileInstrumentTypes
        {
            get { return g_acceptedTuneFileInstrumentTypes; }
        }
        public override decimal MassRangeMinimumTune
        {
            get { return 50M; }
        }

        /// <summary>
        /// With MassRangeMaximum at 20000 and a minimum span of 50, the highest allowed lower bound
        /// is 20000 - 50 = 19950.
        /// </summary>
        public override decimal MassRangeMinimumCutOff
        {
            get { return MassRangeMaximum - MassRangeMinimumSpan; }
        }

        public override decimal MassRangeMinimumSpan
        {
            get { return 50M; }
        }

        public override int MassRangeRatioMaximum
        {
            get { return 100000; }
        }

        public override IToolbox Toolbox
        {
            get { return base.Toolbox; }
            set 
            {
                if (PrometheusValues != null) PrometheusValues.Toolbox = value;
                base.Toolbox = value;
            }
        }

        public override string InstrumentNameMethod
        {
            get { return InstrumentName; }
        }

        public override string InstrumentNameUi
        {
            get { return SpecificInstrument.GetName(InstrumentType.ExactiveNative); }
        }

        public override int ResolutionDefault
        {
            get { return 17500; }
        }

        public override int ResolutionD20Default
        {
            get { return 120000; }
        }

        public override NumericSelectionAttribute[] Resolutions
        {
            // The enhanced list adds 280000 to the five standard resolutions from 8750 to 140000.
            get { return HasEnhancedResolution ? Resolutions_D30_Native_EnhancedResolution : Resolutions_D30_Native; }
        }

        public override NumericSelectionAttribute[] AgcTargets
        {
            get
            {
                // A new array is built on each read.
                return new[]
                       {
                         new NumericSelectionAttribute(500000, "{0:0e0}"),
                         new NumericSelectionAttribute(1000000, "{0:0e0}"),
                         new NumericSelectionAttribute(3000000, "{0:0e0}"),
                         new NumericSelectionAttribute(5000000, "{0:0e0}")
                       };
            }
        }

        public override decimal MassRangeMinimum
        {
            get { return 350M; }
        }

        public override decimal MassRangeMaximum
        {
            get { return 20000M; }
        }

        public override decimal MassRangeDefaultMinimum
        {
            get { return 350M; }
        }

        public override decimal MassRangeDefaultMaximum
        {
            get { return 10000M; }
        }

        public override decimal SourceCidMaximum
        {
            get { return 200M; }
        }

        public override EditorElements Visible
        {
            get
            {
                // RelevantGlobalSettings tests five of these flags to decide which global settings
                // apply.
                return EditorElements.StandardSystemProperties
                        | EditorElements.TransferGroup
                        | EditorElements.HeatedCapillaryTemperature
                        | EditorElements.ExperimentWideVoltage
                        | EditorElements.SourceCidDissociation
                        | EditorElements.Resolution
                        | EditorElements.ScanLengthMicroScans
                        | EditorElements.MoreStuff
                        | EditorElements.MaxAccumulationTime
                        | EditorElements.AgcMode
                        | EditorElements.AgcTarget
                        | EditorElements.FixedFirstMass
                        | EditorElements.MassRange
                        | EditorElements.PrecursorCeRange
                        | EditorElements.PrecursorCeUnit;
            }
        }

        /// <summary>
        /// Filters a standard value of a visible column.
        /// </summary>
        /// <param name="table">The table to filter.</param>
        /// <param name="standardValue">The standard column specification of this table.</param>
        /// <returns>Filtered column setting.</returns>
        public override TableField GetVisibleTableColumns(EditorElements table, TableField standardValue)
        {
            // In the data-dependent settings table the collision energy column is hidden by
            // clearing its bit. Every other table keeps the base filtering.
            switch (table)
            {
                case EditorElements.DataDependentSettings:
                    return standardValue & ~TableField.FieldCollisionEnergy;
                default:
                    return base.GetVisibleTableColumns(table, standardValue);
            }
        }

        /// <summary>
        /// Get custom column specific text
        /// </summary>
        /// <param name="culture">Culture info to adapt for.</param>
        /// <param name="field">Id of column field.</param>
        /// <param name="portion">Which text for this column.</param>
        /// <param name="standardValue">Unfiltered standard value. May be null.</param>
        /// <returns>null: Standard value. String.Empty: no text.</returns>
        public override string GetTableColumnText(CultureInfo culture, TableField field, TableColumnText portion, string standardValue)
        {
            // Only the collision energy column gets its own names: "CE" for the normal and short
            // names and "Collision Energy" for the long one. Other fields, and other portions of
            // that column, return null, which means the standard text is used.
            switch (field)
            {
                case TableField.FieldCollisionEnergy:
                    switch (portion)
                    {
                        case TableColumnText.ColumnName:
                        case TableColumnText.ShortColumnName:
                            return "CE";
                        case TableColumnText.LongColumnName:
                            return "Collision Energy";
                    }
                    break;
            }

            return null;
        }

        public override EditorProperties Properties
        {
            get { return EditorProperties.Singular; }
        }

        public override CollisionEnergyMode CollisionEnergyMode
        {
            get { return CollisionEnergyModeConst; }
        }

        public override CollisionEnergyMode CollisionEnergyModeDefault
        {
            get { return CollisionEnergyModeDefaultConst; }
        }

        public override decimal GetCollisionEnergyMinimum(CollisionEnergyMode mode)
        {
            // The mode argument is ignored, and so is the mode in the maximum getter below.
            return NormalizedCollisionEnergyMinimumConst;
        }

        public override decimal GetCollisionEnergyMaximum(CollisionEnergyMode mode)
        {
            return NormalizedCollisionEnergyMaximumConst;
        }
        #endregion

        public override IParentNode GetSegmentSettingsUi(int segmentNumber, object parent)
        {
            // segmentNumber is not used. Each call builds a new Settings view with the given
            // parent node.
            return new Settings(this, parent);
        }

        #region ISegmentSettings Members

        /// <summary>
        /// Gets all instrument settings to serialization dictionary.
        /// </summary>
        /// <param name="segmentNumber">Segment number, zero if does not matter.</param>
        /// <returns>Serialization dictionary.</returns>
        public override ISerializationDictionary GetSegmentSettings(int segmentNumber)
        {
            // Returns null when no toolbox is set or for any segment other than zero. Otherwise
            // the feature-set definitions go into the list first, the global settings are appended
            // after them, and the toolbox turns the list into a dictionary.
            if (Toolbox == null || segmentNumber != 0)
            {
                return null;
            }
            else
            {
                List<ISerializationObject> segmentSettings = new List<ISerializationObject>();

                // Add feature set definitions if loaded
                GetFeatureLoadSets(segmentSettings);

                GlobalSettings.Serialize(segmentSettings, Toolbox);

                return Toolbox.SerializeToolbox.ToDictionary(segmentSettings);
            }
        }

        /// <summary>
        /// Prepares the deserialization of this segment's instrument settings.
        /// </summary>
        /// <param name="xmlNodes">The stored XML nodes.</param>
        /// <returns>Serialization dictionary.</returns>
        public override ISerializationDictionary SetSegmentSettingsPrepare(IList<XmlNode> xmlNodes)
        {
            // Unlike GetSegmentSettings, this checks neither Toolbox nor a segment number before
            // passing the nodes on.
            return GlobalSettings.DeserializePrepare(
                xmlNodes,
                Toolbox
                );
        }

        /// <summary>
        /// Set this segment's instrument settings. The values of the experiment menu
        /// </summary>
        /// <param name="segmentNumber">Segment number, zero if does not matter.</param>
        /// <param name="values">Serialization dictionary.</param>
        public override void SetSegmentSettings(int segmentNumber, ISerializationDictionary values)
        {
            // Other segments are ignored.
            if (segmentNumber != 0) return;

            // Before loading, this object is reset to defaults by copying over it a new
            // NativeValues built on the same template path, properties and shared
            // PrometheusValues. The toolbox reference is saved first and restored afterwards, so
            // the reset keeps the current toolbox whatever the copy writes.
            IToolbox toolbox = m_toolbox;
            NativeValues defaults = new NativeValues(SystemTemplatePath, InstrumentProperties, PrometheusValues);
            defaults.CopyTo(this);
            if (PrometheusValues != null)
            {
                // The shared values stay in use: release only the defaults' handlers on them, then the defaults
                PrometheusValues.IsolationWindowChanged -= defaults.PrometheusValues_IsolationWindowChanged;
                PrometheusValues.MsxGroupElementMaximumChanged -= defaults.PrometheusValues_MsxGroupElementMaximumChanged;
                defaults.PrometheusValues = null;
            }
            // Because its PrometheusValues has been cleared, disposing the defaults releases only
            // their own backup and leaves the shared instance undisposed.
            defaults.Dispose();
            m_toolbox = toolbox;

            // Update feature set definitions if any
            SetFeatureLoadSets(values);

            // If no features are currently being loaded, check for licence
            CheckLicenses();

            // The dictionary is read only after the reset to defaults, the feature-set update and
            // the licence check have all run.
            GlobalSettings.Deserialize(values, Toolbox);

            // First of all, we are not in edit mode any more.
            UserRole = UserRole.GeneralEditUser;
        }
        #endregion

        public override void GetStorageState(
            int segmentNumber,
            Cfr21Entry.Type desired,
            IList<Cfr21Entry> items,
            Cfr21Entry.Type reset
            )
        {
            CultureInfo culture = CultureInfo.InvariantCulture;

            // Only segment zero reports anything. The Feature type adds error conditions. The
            // Method type compares the current GlobalSettings with the backup's and adds the
            // changes found. A Method reset then copies the current state into the backup, so the
            // next comparison starts from this point.
            if (segmentNumber != 0) return;

            if (0 != (desired & Cfr21Entry.Type.Feature)) ApplyFeatureErrorConditions(items);

            if (0 != (desired & Cfr21Entry.Type.Method))
            {
                GlobalSettings.GetModifications(
                    m_backup.GlobalSettings,
                    items,
                    new SummaryHelper(culture, Toolbox),
                    View
                    );
            }

            if (0 != (reset & Cfr21Entry.Type.Method))
            {
                CopyTo(m_backup);
            }
        }

        public override void Summarize(
            int segmentNumber,
            System.Text.StringBuilder builder,
            CultureInfo culture,
            SummaryMode summaryMode,
            int indentionLevel
            )
        {
            // Only segment zero is summarized, and the text comes from GlobalSettings.
            if (segmentNumber != 0) return;
            GlobalSettings.Summarize(
                builder, culture, summaryMode, indentionLevel, Toolbox, View);
        }

        #region Forwards and Backwards Interface design process
        /// <summary>
        /// Represent this type as relevant global settings bit field.
        /// </summary>
        protected override GlobalSettingsElements RelevantGlobalSettings
        {
            get
            {
                // IntermediateSettings is always included; each other flag is added only when its
                // editor element is visible. With Visible as defined in this class, all five
                // elements are visible, so the result holds all six flags.
                return (GlobalSettingsElements)(
                    (long)GlobalSettingsElements.IntermediateSettings |
                    ((Visible & EditorElements.ExperimentWideVoltage) == 0 ? 0L : (long)GlobalSettingsElements.ExperimentWideVoltages) |
                    ((Visible & EditorElements.SourceCidDissociation) == 0 ? 0L : (long)GlobalSettingsElements.SourceCidDissociation) |
                    ((Visible & EditorElements.Resolution) == 0 ? 0L : (long)GlobalSettingsElements.Resolution) |
                    ((Visible & EditorElements.ScanLengthMicroScans) == 0 ? 0L : (long)GlobalSettingsElements.MicroScans) |
                    ((Visible & EditorElements.MaxAccumulationTime) == 0 ? 0L : (long)GlobalSettingsElements.MaxAccumulationTime) |
                    0L);
            }
        }

        protected override GlobalSettingsView CreateGlobalSettingsView()
        {
            // The view for the global settings is created without a parent node.
            return new Settings(this, null);
        }
        #endregion

        /// <summary>
        /// Global settings view that also returns, through IParentNode, the parent node it was
        /// created with.
        /// </summary>
        private class Settings : GlobalSettingsView, IParentNode
        {
            object m_parentNode;

            internal Settings(NativeValues parent, object parentNode)
                : base(parent)
            {
                m_parentNode = parentNode;
            }

            #region IParentNode Members

            public object Node
            {
                get { return m_parentNode; }
            }
            #endregion
        }

        public static NumericSelectionAttribute[] Resolutions_D30_Native = new[]
                           {
                             new NumericSelectionAttribute(8750, "{0:N0}"),
                             new NumericSelectionAttribute(17500, "{0:N0}"),
                             new NumericSelectionAttribute(35000, "{0:N0}"),
                             new NumericSelectionAttribute(70000, "{0:N0}"),
                             new NumericSelectionAttribute(140000, "{0:N0}"),
                           };
        
        public static NumericSelectionAttribute[] Resolutions_D30_Native_EnhancedResolution = new[]
                           {
                             new NumericSelectionAttribute(8750, "{0:N0}"),
                             new NumericSelectionAttribute(17500, "{0:N0}"),
                             new NumericSelectionAttribute(35000, "{0:N0}"),
                             new NumericSelectionAttribute(70000, "{0:N0}"),
                             new NumericSelectionAttribute(140000, "{0:N0}"),
                             new NumericSelectionAttribute(280000, "{0:N0}")
                           };

        /// <summary>
        /// Only tune files of the ExactiveNative type are accepted.
        /// </summary>
        private static InstrumentType[] g_acceptedTuneFileInstrumentTypes = new InstrumentType[]
                                                                                 {
                                                                                     InstrumentType.ExactiveNative
                                                                                 };
    }
}
