/*
 * Checks NativeValues as it sits in a toolbox from Host.Load: its fixed lists and limits, the
 * events it passes on from the wrapped Exactive values, and segment settings carried between two
 * toolboxes. It also checks the licence check on load, the audit entries and summary built from
 * GlobalSettings, and the plug-in's descriptions, converters and editors. The helpers go through
 * the toolbox's serializer, so restored settings take the same XML path as a saved method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Brimerel.MethodEditor.ExactiveNative;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.Prometheus.Data;
using Xunit;
using NativeConverter = Brimerel.MethodEditor.ExactiveNative.Editors.CollisionEnergyConverter;

namespace ExactiveNative.Tests
{
	/// <summary>NativeValues as the toolbox holds them after Factories.Get(), the descriptions and the editors.</summary>
	public class InstrumentValuesTests
	{
		static NativeValues Values(MethodToolbox toolbox)
		{
			return (NativeValues)toolbox.InstrumentValues;
		}

		/// <summary>
		/// Builds the XML that a method holds for the given name and value pairs. With no pairs it
		/// gives an empty segment, which the licence test loads.
		/// </summary>
		static IList<XmlNode> Saved(MethodToolbox toolbox, params ISerializationObject[] values)
		{
			return toolbox.SerializeToolbox.ToXml(toolbox.SerializeToolbox.ToDictionary(values.ToList()), new XmlDocument());
		}

		/// <summary>
		/// Asks segment 0 for its entries of the desired kind. The reset kind clears the recorded
		/// change after reading: in AuditTrailAndSummaryListTheChangedGlobalSettings, the first
		/// call (reset Method) returns the change and the second call (no reset) finds nothing.
		/// </summary>
		static List<Cfr21Entry> StorageState(NativeValues values, Cfr21Entry.Type desired, Cfr21Entry.Type reset = 0)
		{
			var items = new List<Cfr21Entry>();
			values.GetStorageState(0, desired, items, reset);
			return items;
		}

		[Fact]
		public void NativeInstrumentValues()
		{
			NativeValues values = Values(Host.Load());

			Assert.Equal("ExactiveNative", values.InstrumentNameMethod);
			Assert.Equal(SpecificInstrument.GetName(InstrumentType.ExactiveNative), values.InstrumentNameUi);
			Assert.Equal(new[] { InstrumentType.ExactiveNative }, values.AcceptedTuneFileInstrumentTypes);
			Assert.Equal(new[] { 8750, 17500, 35000, 70000, 140000 }, values.Resolutions.Select(r => r.Value));
			Assert.Equal(new[] { 500000, 1000000, 3000000, 5000000 }, values.AgcTargets.Select(r => r.Value));
			// In order: the tune minimum, the scan-range minimum and maximum, the minimum cut-off
			// and span, then the isolation cut-off and span. ScanRangeKeepsToTheNativeLimits
			// exercises the 350, 20000, 19950 and 50.
			Assert.Equal(new[] { 50m, 350m, 20000m, 19950m, 50m, 19950m, 50m },
				new[] { values.MassRangeMinimumTune, values.MassRangeMinimum, values.MassRangeMaximum, values.MassRangeMinimumCutOff,
					values.MassRangeMinimumSpan, values.IsolationRangeMinimumCutOff, values.IsolationRangeMinimumSpan });
			Assert.Equal(100000, values.MassRangeRatioMaximum);
			Assert.Equal(200m, values.SourceCidMaximum);
			Assert.Equal(CollisionEnergyMode.Normalized, values.CollisionEnergyMode);
			Assert.Equal(CollisionEnergyMode.Normalized, values.CollisionEnergyModeDefault);
			Assert.Equal(10m, values.GetCollisionEnergyMinimum(values.CollisionEnergyMode));
			Assert.Equal(200m, values.GetCollisionEnergyMaximum(values.CollisionEnergyMode));
			Assert.Equal((EditorElements)0x7fff, values.Visible); // every element but the data-dependent table
			Assert.Equal((TableField)6, values.GetVisibleTableColumns(EditorElements.DataDependentSettings, (TableField)7));
			Assert.Equal((TableField)7, values.GetVisibleTableColumns(EditorElements.MassRange, (TableField)7));
			Assert.Equal("CE", values.GetTableColumnText(CultureInfo.InvariantCulture, TableField.FieldCollisionEnergy, TableColumnText.ColumnName, "x"));
			Assert.Equal("CE", values.GetTableColumnText(CultureInfo.InvariantCulture, TableField.FieldCollisionEnergy, TableColumnText.ShortColumnName, "x"));
			Assert.Equal("Collision Energy", values.GetTableColumnText(CultureInfo.InvariantCulture, TableField.FieldCollisionEnergy, TableColumnText.LongColumnName, "x"));
			Assert.Null(values.GetTableColumnText(CultureInfo.InvariantCulture, (TableField)2, TableColumnText.ColumnName, "x"));
			Assert.Equal(EditorProperties.Singular, values.Properties);

			// Handlers on NativeValues must run when the wrapped PrometheusValues fire, in the
			// order fired.
			var heard = new List<string>();
			values.IsolationWindowChanged += (s, e) => heard.Add("isolation window");
			values.MsxGroupElementMaximumChanged += (s, e) => heard.Add("MSx group maximum");
			values.PrometheusValues.FireIsolationWindowChanged();
			values.PrometheusValues.FireMsxGroupElementMaximumChanged();
			Assert.Equal(new[] { "isolation window", "MSx group maximum" }, heard);
		}

		[Fact]
		public void SegmentSettingsSaveAndRestore()
		{
			MethodToolbox toolbox = Host.Load(), other = Host.Load();
			NativeValues values = Values(toolbox), restored = Values(other);
			values.GlobalSettings[GlobalSettingsElements.Resolution] = 70000;
			restored.UserRole = UserRole.Supervisor;

			// Segment 1 carries no global settings. Restoring into it leaves Resolution at 0, and
			// reading it gives null. Only segment 0, restored through XML and
			// SetSegmentSettingsPrepare, brings back 70000. The restore also resets UserRole from
			// Supervisor to GeneralEditUser.
			ISerializationDictionary saved = values.GetSegmentSettings(0);
			restored.SetSegmentSettings(1, saved);
			Assert.Equal(0m, restored.GlobalSettings[GlobalSettingsElements.Resolution]);
			restored.SetSegmentSettings(0, restored.SetSegmentSettingsPrepare(toolbox.SerializeToolbox.ToXml(saved, new XmlDocument())));

			Assert.Equal("70000", saved["Resolution"]);
			Assert.Null(values.GetSegmentSettings(1));
			Assert.Equal(70000m, restored.GlobalSettings[GlobalSettingsElements.Resolution]);
			Assert.Equal(UserRole.GeneralEditUser, restored.UserRole);
			Assert.Same(other, restored.Toolbox);
			// each load leaves the shared Exactive values with the restored values' own handlers alone
			Assert.Equal(new[] { 1, 1 }, new[] { "IsolationWindowChanged", "MsxGroupElementMaximumChanged" }.Select(name => ((Delegate)typeof(InstrumentValues)
				.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(restored.PrometheusValues)).GetInvocationList().Length));

			// A key that NativeValues does not read as a setting, FeatureLoadSets, must still come
			// back from the segment unchanged.
			restored.SetSegmentSettings(0, restored.SetSegmentSettingsPrepare(Saved(other, new SerializationObject("FeatureLoadSets", "EMR"))));
			Assert.Equal("EMR", restored.GetSegmentSettings(0)["FeatureLoadSets"]);

			// The settings page is a GlobalSettingsView, whose Node is the parent object that was
			// passed in.
			object parent = new object();
			IParentNode page = values.GetSegmentSettingsUi(0, parent);
			Assert.IsAssignableFrom<GlobalSettingsView>(page);
			Assert.Same(parent, page.Node);
		}

		/// <summary>
		/// Enhanced resolution adds 280000 as the top resolution and makes no Feature entry.
		/// Loading an empty segment turns it off, brings the top resolution back to 140000, and
		/// leaves exactly one Feature entry.
		/// </summary>
		[Fact]
		public void LicenceCheckRefusesEnhancedResolution()
		{
			MethodToolbox toolbox = Host.Load();
			NativeValues values = Values(toolbox);
			values.HasEnhancedResolution = true;
			Assert.Equal(280000, values.Resolutions.Last().Value);
			Assert.Empty(StorageState(values, Cfr21Entry.Type.Feature));

			values.SetSegmentSettings(0, values.SetSegmentSettingsPrepare(Saved(toolbox)));

			Assert.False(values.HasEnhancedResolution);
			Assert.Equal(140000, values.Resolutions.Last().Value);
			Assert.Equal(Cfr21Entry.Type.Feature, StorageState(values, Cfr21Entry.Type.Feature).Single().Kind);
		}

		[Fact]
		public void AuditTrailAndSummaryListTheChangedGlobalSettings()
		{
			NativeValues values = Values(Host.Load());
			values.GlobalSettings[GlobalSettingsElements.MicroScans] = 2;

			// Changing MicroScans from 0 to 2 gives the single entry "MicroScans: 0 -> 2".
			// Summarize for segment 1 adds nothing, so the text holds only segment 0's line.
			Assert.Equal(new[] { "MicroScans: 0 -> 2" }, StorageState(values, Cfr21Entry.Type.Method, Cfr21Entry.Type.Method).Select(e => e.Text));
			Assert.Empty(StorageState(values, Cfr21Entry.Type.Method));

			var summary = new StringBuilder();
			values.Summarize(0, summary, CultureInfo.InvariantCulture, SummaryMode.Full, 1);
			values.Summarize(1, summary, CultureInfo.InvariantCulture, SummaryMode.Full, 1);
			Assert.Equal("  MicroScans: 2" + Environment.NewLine, summary.ToString());
		}

		[Fact]
		public void OnlyTheRelevantGlobalSettingsAreListed()
		{
			NativeValues values = Values(Host.Load());
			// Every defined element, plus one more bit value, is set to 1. Only the six asserted
			// elements are listed, in that order, and the summary has one line for each.
			foreach (GlobalSettingsElements element in Enum.GetValues(typeof(GlobalSettingsElements)))
				values.GlobalSettings[element] = 1;
			values.GlobalSettings[(GlobalSettingsElements)(1L << 40)] = 1;

			Assert.Equal(new[] { "IntermediateSettings", "ExperimentWideVoltages", "SourceCidDissociation", "Resolution", "MicroScans", "MaxAccumulationTime" },
				StorageState(values, Cfr21Entry.Type.Method).Select(e => e.Text.Split(':')[0]));
			var summary = new StringBuilder();
			values.Summarize(0, summary, CultureInfo.InvariantCulture, SummaryMode.Full, 0);
			Assert.Equal(6, summary.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
		}

		[Fact]
		public void DescriptionsGiveTheNativeTexts()
		{
			// Four labels get native texts, while Runtime falls back to InstrumentDescriptions'
			// text.
			var descriptions = new NativeDescriptions();

			Assert.StartsWith("Absolute collision energies [eV]", descriptions.Lookup("CE / stepped CE"));
			Assert.StartsWith("Limits the time of accumulating ions", descriptions.Lookup("Maximum IT"));
			Assert.StartsWith("Scan range in m/z", descriptions.Lookup("Scan range"));
			Assert.StartsWith("Specify an optional in-source CID", descriptions.Lookup("In-source CID"));
			Assert.Equal(new InstrumentDescriptions().Lookup("Runtime"), descriptions.Lookup("Runtime"));
		}

		[Fact]
		public void CollisionEnergyConverterReadsAndWritesSteppedEnergies()
		{
			var converter = new NativeConverter();

			var energies = (CollisionEnergies)converter.ConvertFrom("20, 35.5, 50 eV");

			Assert.Equal(new[] { 20m, 35.5m, 50m }, energies.Energies);
			Assert.Equal("20, 35.5, 50 eV", converter.ConvertToString(energies));
		}

		/// <summary>
		/// Accepts one to three energies from 10 to 200 inclusive, with the eV unit optional. It
		/// refuses 9.9, 200.1, four energies, empty text and the unit V.
		/// </summary>
		[Theory]
		[InlineData("10", true)]
		[InlineData("200 eV", true)]
		[InlineData("9.9", false)]
		[InlineData("200.1", false)]
		[InlineData("20, 30, 40, 50", false)]
		[InlineData("", false)]
		[InlineData("20 V", false)]
		public void CollisionEnergyConverterKeepsToItsLimits(string text, bool accepted)
		{
			Exception refused = Record.Exception(() => new NativeConverter().ConvertFrom(text));

			Assert.Equal(accepted, refused == null);
		}

		/// <summary>
		/// Editors built without arguments take NativeValues.Singleton. The converter sorts charge
		/// states, so "3, 1, 2" reads as 1, 2, 3.
		/// </summary>
		[Fact]
		public void ChargeSetEditorsWorkOnTheNativeSingleton()
		{
			var editor = new Brimerel.MethodEditor.ExactiveNative.Editors.ChargeSetEditor();
			var converter = new Brimerel.MethodEditor.ExactiveNative.Editors.ChargeSetConverter();

			Assert.Same(NativeValues.Singleton, editor.InstrumentValues);
			Assert.Same(NativeValues.Singleton, converter.InstrumentValues);
			Assert.Equal(new[] { 1, 2, 3 }, converter.ConvertFrom("3, 1, 2"));
			Assert.Equal("1, 2, 3", converter.ConvertToString(new[] { 1, 2, 3 }));
		}
	}
}
