// Stand-in for the Brimerel Method Editor host (not the real editor): the instrument values that the
// plug-in's NativeValues derive from, the shared Exactive values, the method's global settings, the audit
// trail and the descriptions, with the members that the ExactiveNative plug-in calls and the least code that
// lets it run. The licence check has no licence server here and always refuses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.Prometheus.Data;

namespace Brimerel.MethodEditor.Generic
{
	public enum UserRole
	{
		GeneralEditUser,
		Supervisor,
		Engineering
	}

	public enum CollisionEnergyMode
	{
		Normalized,
		StepWave
	}

	[Flags]
	public enum EditorElements
	{
		StandardSystemProperties = 1 << 0,
		TransferGroup = 1 << 1,
		HeatedCapillaryTemperature = 1 << 2,
		ExperimentWideVoltage = 1 << 3,
		SourceCidDissociation = 1 << 4,
		Resolution = 1 << 5,
		ScanLengthMicroScans = 1 << 6,
		MoreStuff = 1 << 7,
		MaxAccumulationTime = 1 << 8,
		AgcMode = 1 << 9,
		AgcTarget = 1 << 10,
		FixedFirstMass = 1 << 11,
		MassRange = 1 << 12,
		PrecursorCeRange = 1 << 13,
		PrecursorCeUnit = 1 << 14,
		DataDependentSettings = 1 << 15
	}

	/// <summary>The columns of an editor's table.</summary>
	[Flags]
	public enum TableField
	{
		FieldCollisionEnergy = 1 << 0
	}

	public enum TableColumnText
	{
		ColumnName,
		ShortColumnName,
		LongColumnName
	}

	public enum EditorProperties
	{
		None,
		Singular
	}

	public enum SummaryMode
	{
		Full
	}

	[Flags]
	public enum GlobalSettingsElements : long
	{
		IntermediateSettings = 1L << 0,
		ExperimentWideVoltages = 1L << 1,
		SourceCidDissociation = 1L << 2,
		Resolution = 1L << 3,
		MicroScans = 1L << 4,
		MaxAccumulationTime = 1L << 5
	}

	public interface ICopyTo<T>
	{
		void CopyTo(T o);
	}

	public interface IParentNode
	{
		object Node { get; }
	}

	/// <summary>An entry of the audit trail.</summary>
	public class Cfr21Entry
	{
		[Flags]
		public enum Type
		{
			Feature = 1 << 0,
			Method = 1 << 1
		}

		public Cfr21Entry(Type kind, string text)
		{
			Kind = kind;
			Text = text;
		}

		public Type Kind { get; }
		public string Text { get; }
	}

	public class SummaryHelper
	{
		readonly CultureInfo m_culture;

		public SummaryHelper(CultureInfo culture, IToolbox toolbox)
		{
			m_culture = culture;
		}

		internal string Format(decimal value) { return value.ToString(m_culture); }
	}

	/// <summary>Texts that describe the properties; none for keys it does not hold.</summary>
	public class InstrumentDescriptions
	{
		public virtual string Lookup(string key) { return null; }
	}

	/// <summary>The page of the global settings.</summary>
	public class GlobalSettingsView
	{
		readonly InstrumentValues m_parent;

		public GlobalSettingsView(InstrumentValues parent)
		{
			m_parent = parent;
		}

		internal bool IsRelevant(GlobalSettingsElements element)
		{
			return (m_parent.RelevantGlobalSettings & element) == element;
		}
	}

	/// <summary>The settings that hold for a whole method: one value an element.</summary>
	public class GlobalSettings
	{
		readonly SortedDictionary<GlobalSettingsElements, decimal> m_values = new SortedDictionary<GlobalSettingsElements, decimal>();

		public decimal this[GlobalSettingsElements element]
		{
			get
			{
				decimal value;
				return m_values.TryGetValue(element, out value) ? value : 0;
			}
			set { m_values[element] = value; }
		}

		internal void CopyTo(GlobalSettings o)
		{
			if (o == this)
				return;
			o.m_values.Clear();
			foreach (KeyValuePair<GlobalSettingsElements, decimal> value in m_values)
				o.m_values[value.Key] = value.Value;
		}

		public void Serialize(List<ISerializationObject> values, IToolbox toolbox)
		{
			foreach (KeyValuePair<GlobalSettingsElements, decimal> value in m_values)
				values.Add(new SerializationObject(value.Key.ToString(), value.Value.ToString(CultureInfo.InvariantCulture)));
		}

		public ISerializationDictionary DeserializePrepare(IList<XmlNode> xmlNodes, IToolbox toolbox)
		{
			return toolbox.SerializeToolbox.FromXml(xmlNodes);
		}

		public void Deserialize(ISerializationDictionary values, IToolbox toolbox)
		{
			m_values.Clear();
			foreach (ISerializationObject value in values)
			{
				GlobalSettingsElements element;
				if (Enum.TryParse(value.Name, out element))
					m_values[element] = decimal.Parse(value.Value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>An entry for each relevant setting that differs from the backup.</summary>
		public void GetModifications(GlobalSettings backup, IList<Cfr21Entry> items, SummaryHelper helper, GlobalSettingsView view)
		{
			var elements = new SortedSet<GlobalSettingsElements>(m_values.Keys);
			elements.UnionWith(backup.m_values.Keys);
			foreach (GlobalSettingsElements element in elements)
				if (view.IsRelevant(element) && this[element] != backup[element])
					items.Add(new Cfr21Entry(Cfr21Entry.Type.Method, element + ": " + helper.Format(backup[element]) + " -> " + helper.Format(this[element])));
		}

		public void Summarize(StringBuilder builder, CultureInfo culture, SummaryMode summaryMode, int indentionLevel, IToolbox toolbox, GlobalSettingsView view)
		{
			foreach (KeyValuePair<GlobalSettingsElements, decimal> value in m_values)
				if (view.IsRelevant(value.Key))
					builder.Append(' ', 2 * indentionLevel).Append(value.Key).Append(": ").AppendLine(value.Value.ToString(culture));
		}
	}

	/// <summary>The values of an instrument that the editor and the experiments read.</summary>
	public class InstrumentValues : IDisposable
	{
		const string FeatureLoadSetsName = "FeatureLoadSets";
		protected IToolbox m_toolbox;
		GlobalSettingsView m_view;
		string m_featureLoadSets;
		List<string> m_featureErrors = new List<string>();

		public InstrumentValues(InstrumentProperties properties)
		{
			InstrumentProperties = properties;
			GlobalSettings = new GlobalSettings();
		}

		public event EventHandler IsolationWindowChanged;
		public event EventHandler MsxGroupElementMaximumChanged;
		public void FireIsolationWindowChanged() { IsolationWindowChanged?.Invoke(this, EventArgs.Empty); }
		public void FireMsxGroupElementMaximumChanged() { MsxGroupElementMaximumChanged?.Invoke(this, EventArgs.Empty); }

		public InstrumentProperties InstrumentProperties { get; }
		public string SystemTemplatePath { get; set; }
		public GlobalSettings GlobalSettings { get; set; }
		public UserRole UserRole { get; set; }
		/// <summary>Set by the licence check, which the stand-in always refuses; only a test's own call sets it.</summary>
		public bool HasEnhancedResolution { get; set; }
		public bool HasD20 => InstrumentProperties != null && InstrumentProperties.HasD20;
		public virtual IToolbox Toolbox { get { return m_toolbox; } set { m_toolbox = value; } }
		public GlobalSettingsView View => m_view ?? (m_view = CreateGlobalSettingsView());

		public virtual InstrumentType[] AcceptedTuneFileInstrumentTypes => new InstrumentType[0];
		public virtual string InstrumentNameMethod => "Exactive";
		public virtual string InstrumentNameUi => "Exactive";
		public virtual int ResolutionDefault => 70000;
		public virtual int ResolutionD20Default => 60000;
		public virtual NumericSelectionAttribute[] Resolutions => new[] { new NumericSelectionAttribute(35000, "{0:N0}"), new NumericSelectionAttribute(70000, "{0:N0}") };
		public virtual NumericSelectionAttribute[] AgcTargets => new[] { new NumericSelectionAttribute(1000000, "{0:0e0}"), new NumericSelectionAttribute(3000000, "{0:0e0}") };
		public virtual decimal MassRangeMinimumTune => 50;
		public virtual decimal MassRangeMinimum => 50;
		public virtual decimal MassRangeMaximum => 6000;
		public virtual decimal MassRangeMinimumSpan => 10;
		public virtual decimal MassRangeMinimumCutOff => MassRangeMaximum - MassRangeMinimumSpan;
		public virtual decimal MassRangeDefaultMinimum => 100;
		public virtual decimal MassRangeDefaultMaximum => 1500;
		public virtual int MassRangeRatioMaximum => 15;
		public int MassRangeFractionsRange => 2;
		public decimal IsolationRangeMinimumCutOff => MassRangeMinimumCutOff;
		public decimal IsolationRangeMinimumSpan => MassRangeMinimumSpan;
		public decimal MethodTimeMaximum => 1000;
		public decimal ScanEventTimeMinimumDuration => 0.01M;
		public decimal MaxInjectTimeMinimum => 1;
		public decimal MaxInjectTimeMaximum => 3000;
		public decimal MaxInjectTimeEpsilon => 1;
		public decimal SourceCidSketchMinimum => 0;
		public virtual decimal SourceCidMaximum => 100;
		public SpectrumDataType SpectrumDataTypeDefault => SpectrumDataType.Profile;
		public virtual EditorElements Visible => EditorElements.StandardSystemProperties;
		public virtual EditorProperties Properties => EditorProperties.None;
		public virtual CollisionEnergyMode CollisionEnergyMode => CollisionEnergyMode.Normalized;
		public virtual CollisionEnergyMode CollisionEnergyModeDefault => CollisionEnergyMode.Normalized;
		public virtual decimal GetCollisionEnergyMinimum(CollisionEnergyMode mode) { return 0; }
		public virtual decimal GetCollisionEnergyMaximum(CollisionEnergyMode mode) { return 100; }
		/// <summary>The energy that a new experiment shows: the lowest one.</summary>
		public decimal GetCollisionEnergyDefaultUi(CollisionEnergyMode mode) { return GetCollisionEnergyMinimum(mode); }
		public virtual TableField GetVisibleTableColumns(EditorElements table, TableField standardValue) { return standardValue; }
		public virtual string GetTableColumnText(CultureInfo culture, TableField field, TableColumnText portion, string standardValue) { return standardValue; }

		public virtual IParentNode GetSegmentSettingsUi(int segmentNumber, object parent) { return null; }
		public virtual ISerializationDictionary GetSegmentSettings(int segmentNumber) { return null; }
		public virtual ISerializationDictionary SetSegmentSettingsPrepare(IList<XmlNode> xmlNodes) { return null; }
		public virtual void SetSegmentSettings(int segmentNumber, ISerializationDictionary values) { }
		public virtual void GetStorageState(int segmentNumber, Cfr21Entry.Type desired, IList<Cfr21Entry> items, Cfr21Entry.Type reset) { }
		public virtual void Summarize(int segmentNumber, StringBuilder builder, CultureInfo culture, SummaryMode summaryMode, int indentionLevel) { }
		protected internal virtual GlobalSettingsElements RelevantGlobalSettings => GlobalSettingsElements.IntermediateSettings;
		protected virtual GlobalSettingsView CreateGlobalSettingsView() { return new GlobalSettingsView(this); }

		public void CopyTo(InstrumentValues o)
		{
			o.m_toolbox = m_toolbox;
			o.UserRole = UserRole;
			o.HasEnhancedResolution = HasEnhancedResolution;
			o.m_featureLoadSets = m_featureLoadSets;
			o.m_featureErrors = new List<string>(m_featureErrors);
			GlobalSettings.CopyTo(o.GlobalSettings);
		}

		protected void GetFeatureLoadSets(List<ISerializationObject> values)
		{
			if (m_featureLoadSets != null)
				values.Add(new SerializationObject(FeatureLoadSetsName, m_featureLoadSets));
		}

		protected void SetFeatureLoadSets(ISerializationDictionary values)
		{
			m_featureLoadSets = values[FeatureLoadSetsName];
		}

		/// <summary>The licence check. The stand-in has no licence server and refuses: enhanced resolution stays off and a feature error is kept.</summary>
		protected void CheckLicenses()
		{
			HasEnhancedResolution = false;
			m_featureErrors.Add("Enhanced resolution: no licence");
		}

		protected void ApplyFeatureErrorConditions(IList<Cfr21Entry> items)
		{
			foreach (string error in m_featureErrors)
				items.Add(new Cfr21Entry(Cfr21Entry.Type.Feature, error));
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposeEvenManagedStuff)
		{
		}
	}
}

namespace Brimerel.MethodEditor.Exactive
{
	/// <summary>The Exactive instrument values, which NativeValues share and the plug-in's Exactive experiments use.</summary>
	public class PrometheusValues : Generic.InstrumentValues
	{
		static PrometheusValues m_singleton;

		public PrometheusValues(string systemTemplatePath, InstrumentProperties properties) : base(properties)
		{
			SystemTemplatePath = systemTemplatePath;
		}

		public static PrometheusValues Singleton => m_singleton ?? (m_singleton = new PrometheusValues("", null));
	}
}

namespace Brimerel.Prometheus.Data
{
	public enum InstrumentType
	{
		ExactiveNative
	}

	public static class SpecificInstrument
	{
		public static string GetName(InstrumentType type) { return type.ToString(); }
	}

	/// <summary>What the connected instrument has.</summary>
	public class InstrumentProperties
	{
		public bool HasD20 { get; set; }
	}
}
