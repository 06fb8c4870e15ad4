/*
 * Property-grid view of the native EMR full scan. Each public property reads and writes straight
 * through to the parent PlainFullscan, so the view holds only presenters and a reference to the
 * instrument values. Range properties are rebuilt on every read by presenters created once in the
 * constructor. Several properties stay hidden unless the user is a supervisor or the value differs
 * from what the ShowIf helper compares against. Inform lists the same properties to a reporter,
 * each tagged with its PrometheusElements flag.
 */
using System;
using System.ComponentModel;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.PropertyGrids;
namespace Brimerel.MethodEditor.ExactiveNative.FS
	{
	/// <summary>
	/// The category names listed here match the TM, GEN and FS constants used on the properties.
	/// </summary>
	[CategorySort("General;General;Full MS")]
	class PlainFullscanView : PrometheusActionView
		{
		/// <summary>
		/// TM and GEN hold the same text, so properties tagged with either land in the same
		/// category.
		/// </summary>
		const string TM = "General";
		const string GEN = "General";
		const string FS = "Full MS";
		PlainFullscan m_parent;
		/// <summary>
		/// Built once in the constructor and used by MassRange to wrap the parent's range on each
		/// read.
		/// </summary>
		IUiRange m_massFactory;
		IUiRange m_timeFactory;
		InstrumentValues m_instrumentValues;
		internal PlainFullscanView(PlainFullscan parent)
			{
			m_parent = parent;
			m_instrumentValues = m_parent.InstrumentValues;
			// The limits are passed as method groups rather than values, so the presenter reads
			// them from the instrument values whenever it calls them.
			m_massFactory = new MassRangePresenterWithLowerCutOff(MassRangeMinimum, MassRangeMaximum, IsolationRangeMinimumCutOff, MinimumRangeWidth,
				m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);
			// Runtime spans 0 up to the method's maximum time with two fractional digits in
			// minutes, and a scan event must last at least the instrument's minimum duration.
			m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(decimal.Zero, m_instrumentValues.MethodTimeMaximum, 2, m_instrumentValues.ScanEventTimeMinimumDuration, false, "min", null, null);
			}
		/// <summary>
		/// These helper methods are hidden from the grid and only feed the mass-range presenter.
		/// </summary>
		[Browsable(false)]
		decimal MassRangeMinimum()
			{
			return m_instrumentValues.MassRangeMinimum;
			}

		[Browsable(false)]
		decimal MassRangeMaximum()
			{
			return m_instrumentValues.MassRangeMaximum;
			}
		[Browsable(false)]
		decimal IsolationRangeMinimumCutOff()
			{
			return m_instrumentValues.IsolationRangeMinimumCutOff;
			}
		[Browsable(false)]
		decimal MinimumRangeWidth()
			{
			return m_instrumentValues.IsolationRangeMinimumSpan;
			}
		/// <summary>
		/// The range of the scheme in total. Note that single scans can be shorter.
		/// </summary>
		[Category(TM)]
		[DisplayName("Runtime")]
		[DescriptionName("Runtime", typeof(NativeDescriptions))]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		public IUiRange TimeRange
			{
			get
				{
				// Every read wraps the parent's current Runtime in a new UI range, and a write
				// copies the values back with Set, so edits change the parent's own range object.
				return m_timeFactory.CreateFrom(m_parent.Runtime);
				}
			set
				{
				m_parent.Runtime.Set(value);
				}
			}

		/// <summary>
		/// The polarity.
		/// </summary>
		[Category(TM)]
		[DisplayName("Polarity")]
		[DescriptionName("Polarity", typeof(NativeDescriptions))]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		public InstrumentPolarity Polarity { get { return m_parent.Polarity; } set { m_parent.Polarity = value; } }
		/// <summary>
		/// Do we want to show the source CID?
		/// </summary>
		[Browsable(false)]
		internal bool ShowSourceEnergy { get { return m_parent.SourceEnergy > 0 || m_parent.UserRole == UserRole.Supervisor; } }
		/// <summary>
		///	The in-source multipole collision energy. This is set to 0 by default.
		/// </summary>
		[Category(GEN)]
		[DisplayName("In-source CID")]
		[DescriptionName("In-source CID", typeof(NativeDescriptions))]
		[NumericCheck("0", "200", 1, Units = "eV")]
		[ShowIf("ShowSourceEnergy")]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		public decimal? SourceEnergy
			{
			// A null energy is shown as 0, but the setter stores whatever the grid sends, so
			// confirming the shown value writes 0 rather than null.
			get { return m_parent.SourceEnergy ?? 0; }
			set { m_parent.SourceEnergy = value; }
			}
		/// <summary>
		/// Microscans are shown only when more than one is set or the user is a supervisor, so a
		/// default single microscan stays hidden from ordinary users.
		/// </summary>
		[Browsable(false)]
		internal bool ShowMicroscans { get { return Microscans > 1 || m_parent.UserRole == UserRole.Supervisor; } }

		/// <summary>
		/// Number of micro scans.
		/// </summary>
		[Category(FS)]
		[DisplayName("Microscans")]
		[DescriptionName("Microscans", typeof(NativeDescriptions))]
		[NumericCheck("1", "10", 0)]
		[ShowIf("ShowMicroscans")]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		public int Microscans { get { return m_parent.Microscans; } set { m_parent.Microscans = value; } }
		/// <summary>
		/// The resolution.
		/// </summary>
		[Category(FS)]
		[DisplayName("Resolution")]
		[DescriptionName("Resolution", typeof(NativeDescriptions))]
		[NumericSelection(8750, "{0:N0}")]
		[NumericSelection(17500, "{0:N0}")]
		[NumericSelection(35000, "{0:N0}")]
		[NumericSelection(70000, "{0:N0}")]
		[NumericSelection(140000, "{0:N0}")]
		[NumericSelection(280000, "{0:N0}", If = "HasEnhancedResolution")]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		[ShowIf("HasD20", ShowIfComparison.SilentEqual, "1")]
		public decimal Resolution { get { return m_parent.Resolution; } set { m_parent.Resolution = (int)value; } }

		/// <inheritdoc cref="Resolution"/>
		[Category(FS)]
		[DisplayName("Resolution")]
		[DescriptionName("Resolution", typeof(NativeDescriptions))]
		[NumericSelection(15000, "{0:N0}")]
		[NumericSelection(30000, "{0:N0}")]
		[NumericSelection(60000, "{0:N0}")]
		[NumericSelection(120000, "{0:N0}")]
		[NumericSelection(240000, "{0:N0}")]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		[ShowIf("HasD20", ShowIfComparison.Equals, "1")]
		public decimal ResolutionD20 { get { return m_parent.Resolution; } set { m_parent.Resolution = (int)value; } }

		/// <summary>
		/// The AGC target.
		/// </summary>
		[Category(FS)]
		[DisplayName("AGC target")]
		[DescriptionName("AGC target", typeof(NativeDescriptions))]
		[NumericSelection(500000, "{0:0e0}")]
		[NumericSelection(1000000, "{0:0e0}")]
		[NumericSelection(3000000, "{0:0e0}")]
		[NumericSelection(5000000, "{0:0e0}")]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		public int AgcTarget { get { return m_parent.AgcTarget; } set { m_parent.AgcTarget = value; } }
		/// <summary>
		/// The maximum of <see cref="MaxInjectTime"/>.
		/// </summary>
		[Browsable(false)]
		internal decimal MaxInjectTimeMaximum
			{
			// The upper bound used by the NumericCheck on MaxInjectTime comes straight from the
			// instrument values.
			get { return m_instrumentValues.MaxInjectTimeMaximum; }
			}
		/// <summary>
		/// The minimum of <see cref="MaxInjectTime"/>.
		/// </summary>
		[Browsable(false)]
		internal decimal MaxInjectTimeMinimum
			{
			// Delegates to the parent, so the grid's lower bound is the instrument minimum less
			// one epsilon.
			get { return m_parent.MaxInjectTimeMinimum; }
			}
		/// <summary>
		/// The maximum injection time.
		/// </summary>
		[Category(FS)]
		[DisplayName("Maximum IT")]
		[DescriptionName("Maximum IT", typeof(NativeDescriptions))]
		[NumericSelection(0, "auto")]
		[NumericSelection(50, "{0:F0} {1}")]
		[NumericSelection(100, "{0:F0} {1}")]
		[NumericSelection(200, "{0:F0} {1}")]
		[NumericCheck("MaxInjectTimeMinimum", "MaxInjectTimeMaximum", 0, Units = "ms;s=1000", MinimumSubstitutes = "auto;")]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		public decimal MaxInjectTime
			{
			// The grid works on MaxInjectTimeAutoGui rather than on the parent's MaxInjectTime,
			// and the NumericCheck shows the minimum as "auto".
			get { return m_parent.MaxInjectTimeAutoGui; }
			set { m_parent.MaxInjectTimeAutoGui = value; }
			}
		#region "Mass Range"
		/// <summary>
		/// The mass range for the scan.
		/// </summary>
		[Category(FS)]
		[DisplayName("Scan range")]
		[DescriptionName("Scan range", typeof(NativeDescriptions))]
		public IUiRange MassRange { get { return m_massFactory.CreateFrom(m_parent.MassRange); } set { m_parent.MassRange.Set(value); } }
		#endregion
		#region "Type of Scan"
		/// <summary>
		/// Do we want to show the type of scan selector?
		/// </summary>
		[Browsable(false)]
		internal bool ShowSpectrumDataType
			{
			get
				{
				// The selector is visible to supervisors, and to anyone else only when the value
				// differs from the instrument default.
				return m_parent.UserRole == UserRole.Supervisor || SpectrumDataType != m_instrumentValues.SpectrumDataTypeDefault;
				}
			}
		/// <summary>
		/// Selects centroided or profile data type.
		/// </summary>
		[Category(FS)]
		[DisplayName("Spectrum data type")]
		[DescriptionName("Spectrum data type", typeof(NativeDescriptions))]
		[ShowIf("ShowSpectrumDataType")]
		[Lend(typeof(PlainFullscanView), ParentCollect = true)]
		public SpectrumDataType SpectrumDataType { get { return m_parent.SpectrumDataType; } set { m_parent.SpectrumDataType = value; } }
		#endregion
		/// <inheritdoc/>
		public override void Inform(Reporter reporter)
			{
			// The reporter receives the values in grid order: runtime under the TM group, then
			// polarity and in-source CID, then the Full MS group.
			reporter.StackNewGroups(TM);
			reporter.AddValue("TimeRange", PrometheusElements.Runtime);
			reporter.PopStackNewGroups(TM);
			reporter.AddValue("Polarity", PrometheusElements.Polarity);
			reporter.AddValue("SourceEnergy", PrometheusElements.SourceEnergy);
			reporter.PopStackNewGroups(FS);
			reporter.AddValue("Microscans", PrometheusElements.Microscans);
			// Only the resolution property matching HasD20 is reported, so the value both
			// properties share appears once.
			reporter.AddValue(HasD20 ? "ResolutionD20" : "Resolution", PrometheusElements.Resolution);
			reporter.AddValue("AgcTarget", PrometheusElements.AgcTarget);
			// The inject-time limits are passed with the value, using the same bounds as the
			// property's numeric check.
			reporter.AddValue("MaxInjectTime", PrometheusElements.MaxInjectTime, MaxInjectTimeMinimum, MaxInjectTimeMaximum);
			reporter.AddValue("MassRange", PrometheusElements.MassRange);
			reporter.AddValue("SpectrumDataType", PrometheusElements.SpectrumDataType);
			}
		/// <inheritdoc/>
		[Browsable(false)]
		public override PrometheusAction Node { get { return m_parent; } }
		}
	}
