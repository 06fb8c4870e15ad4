/*
 * Defines an extended-mass-range All Ion Fragmentation experiment node, PlainAif, and
 * PlainAifView, which shows its settings in a property grid. Each view property reads from and
 * writes to the parent node, and the range properties are wrapped in presenter objects. The node's
 * constructor picks the relevant elements, builds the view and subscribes to MassRange.Changed so
 * IsolationRange follows MassRange; Dispose removes that subscription. New sets the default
 * values, and deserialization clamps the in-source CID energy into the instrument's limits.
 */
using System;
using Brimerel.MethodEditor.Generic;
using System.ComponentModel;
using Brimerel.MethodEditor.Link;
using Brimerel.Prometheus;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
using Brimerel.MethodEditor.Generic.Reporter;
using System.Drawing.Design;

namespace Brimerel.MethodEditor.ExactiveNative.AIF
{
  [NativeExperiment]
  class PlainAif : CannedExperiment
  {
    /// <summary>
    /// Created once in the constructor and returned by CoreView on every call.
    /// </summary>
    PlainAifView m_view;

    internal const string ExperimentName = "EMR – AIF";
    internal const string Templates = "EMR";

    protected internal PlainAif(IToolbox toolbox, InstrumentValues instrumentValues)
      : base(toolbox, instrumentValues, Resources.MethodNativeAif)
    {
      // These flags mark the elements this experiment uses; Check below reuses them with
      // SourceEnergy removed.
      this.Relevant = PrometheusElements.Runtime | PrometheusElements.MassRange | PrometheusElements.IsolationRange | PrometheusElements.Resolution
        | PrometheusElements.AgcTarget | PrometheusElements.HcdEnergies | PrometheusElements.SourceEnergy | PrometheusElements.Polarity
        | PrometheusElements.MaxInjectTime | PrometheusElements.Microscans | PrometheusElements.DefaultChargeState | PrometheusElements.Lockmass
        | PrometheusElements.SpectrumDataType;
      m_view = new PlainAifView(this);

      // Keeps IsolationRange in step with every later MassRange change; the handler is removed
      // again in Dispose.
      MassRange.Changed += this.MassRange_Changed;
    }

    protected override void Dispose(bool disposeEvenManagedStuff)
    {
      if ( disposeEvenManagedStuff )
      {
        // Any exception from unsubscribing is swallowed so that base.Dispose below still runs.
        try { MassRange.Changed -= this.MassRange_Changed; }
        catch { }
      }
      base.Dispose(disposeEvenManagedStuff);
    }

    void MassRange_Changed(object sender, EventArgs e)
    {
      // Passes the whole scan range to IsolationRange.Set, so isolation follows the scan range
      // rather than being edited on its own.
      IsolationRange.Set(MassRange);
    }

    protected override string XmlName => "Aif.2";

    public override IPrometheusActionView CoreView => m_view;

    protected override bool InheritParentsMasterId => false;

    /// <summary>
    /// Same flags as Relevant with the SourceEnergy bit cleared, so the in-source energy is left
    /// out of whatever uses Check.
    /// </summary>
    public override PrometheusElements Check => base.Relevant & ~PrometheusElements.SourceEnergy;

    protected override PrometheusAction CreateNewInstance()
    {
      // The copy gets the same toolbox and instrument values as this node.
      return new PlainAif(this.Toolbox, this.InstrumentValues);
    }

    protected override void DeserializeValues(ISerializationDictionary values)
    {
      base.DeserializeValues(values);

      // A null energy is left as null; otherwise the value is clamped into
      // [SourceCidSketchMinimum, SourceCidMaximum], e.g. a value above the maximum becomes the
      // maximum.
      if ( SourceEnergy.HasValue )
        SourceEnergy = Math.Min(InstrumentValues.SourceCidMaximum, Math.Max(InstrumentValues.SourceCidSketchMinimum, SourceEnergy.Value));
    }

    /// <summary>
    /// Sits one epsilon below the instrument minimum; New uses it as the starting maximum injection
    /// time.
    /// </summary>
    public override decimal MaxInjectTimeMinimum => InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon;

    public override decimal MaxInjectTime
    {
      // The plain MaxInjectTime property is routed to MaxInjectTimeAuto in both directions.
      get { return MaxInjectTimeAuto; }
      set { MaxInjectTimeAuto = value; }
    }

    public override bool CanCollapse()
    {
      return true;
    }

    public override bool CanExpand()
    {
      return false;
    }

    public override bool AcceptsInCompound(IAction orphan)
    {
      return false;
    }

    public override bool CanLinkTo(IAction parentCandidate)
    {
      // Only a segment or a template can be the parent.
      bool allowLink = (parentCandidate is ISegment || parentCandidate is ITemplate);

      // An empty parent is accepted; otherwise its first child must carry
      // NativeExperimentAttribute, so this node only joins parents that already hold native
      // experiments.
      if ( allowLink && parentCandidate.Children.Count > 0 )
        allowLink = parentCandidate.Children[0].HasAttribute<NativeExperimentAttribute>();

      return allowLink;
    }

    public override bool Accepts(INode orphan)
    {
      // Returns false for every orphan, so no other node can be dropped into this one.
      return false;
    }

    public override void New()
    {
      // All default assignments run inside this delayed-update scope, which is disposed when the
      // block ends.
      using ( GetDelayedUpdate() )
      {
        // Base defaults come first so that the assignments below override them.
        base.New();

        AgcTarget = 1000000;
        // Set directly here as well as through the Changed handler, so a new node starts with
        // isolation equal to the scan range.
        IsolationRange.Set(MassRange);
        DefaultChargeState = 1;

        // Goes through the MaxInjectTime setter, so the value ends up in MaxInjectTimeAuto.
        MaxInjectTime = MaxInjectTimeMinimum;

        // Clears the modified state last, so the defaults set above do not mark a fresh node as
        // changed.
        ResetModified();
      }
    }

    public override string PublicName => ExperimentName;

    public override string Get(DescriptionType description)
    {
      // Title and Description both return the same fixed text; every other description type comes
      // from the base class.
      if ( description == DescriptionType.Title || description == DescriptionType.Description )
        return "All Ion Fragmentation scan with Extended Mass Range";

      return base.Get(description);
    }
  }

  /// <summary>
  /// TM and GEN are both "General", so the sort string is "General;General;AIF".
  /// </summary>
  [CategorySort(PlainAifView.TM + ";" + PlainAifView.GEN + ";" + PlainAifView.AIF)]
  class PlainAifView : PrometheusActionView
  {
    const string TM = "General";
    const string GEN = "General";
    const string AIF = "AIF";

    private PlainAif m_parent;

    private IUiRange m_massFactory;
    private IUiRange m_timeFactory;
    private InstrumentValues m_instrumentValues;

    internal PlainAifView(PlainAif parent)
    {
      m_parent = parent;
      m_instrumentValues = m_parent.InstrumentValues;
      // The four helper methods below are passed as ValueProxy objects, so the presenter takes its
      // bounds from m_instrumentValues.
      m_massFactory = new MassRangePresenterWithLowerCutOff(new ValueProxy(this.MassRangeMinimum), new ValueProxy(this.MassRangeMaximum), new ValueProxy(this.IsolationRangeMinimumCutOff), new ValueProxy(MinimumRangeWidth), m_instrumentValues.MassRangeFractionsRange, m_instrumentValues.MassRangeRatioMaximum, true);
      // Time presenter spanning 0 to MethodTimeMaximum, with ScanEventTimeMinimumDuration as the
      // shortest allowed duration.
      m_timeFactory = m_parent.Toolbox.CreateTimeRangePresenter(0, m_instrumentValues.MethodTimeMaximum, 2, m_instrumentValues.ScanEventTimeMinimumDuration);
    }

    /// <summary>
    /// Browsable(false) keeps these helper members out of the property grid.
    /// </summary>
    [Browsable(false)]
    decimal MassRangeMinimum() { return m_instrumentValues.MassRangeMinimum; }

    [Browsable(false)]
    decimal MassRangeMaximum() { return m_instrumentValues.MassRangeMaximum; }

    [Browsable(false)]
    decimal IsolationRangeMinimumCutOff() { return m_instrumentValues.IsolationRangeMinimumCutOff; }

    [Browsable(false)]
    decimal MinimumRangeWidth() { return m_instrumentValues.IsolationRangeMinimumSpan; }

    [Category(TM), DisplayName("Runtime"), DescriptionName("Runtime", typeof(NativeDescriptions))]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    public IUiRange TimeRange
    {
      // Each read wraps the parent's current Runtime in a new presenter; a write copies the edited
      // range back with Set.
      get { return m_timeFactory.CreateFrom(m_parent.Runtime); }
      set { m_parent.Runtime.Set(value); }
    }

    [Category(GEN), DisplayName("Polarity"), DescriptionName("Polarity", typeof(NativeDescriptions))]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    public InstrumentPolarity Polarity
    {
      get { return m_parent.Polarity; }
      set { m_parent.Polarity = value; }
    }

    [Browsable(false)]
    internal bool ShowSourceEnergy { get { return (m_parent.SourceEnergy > 0M) || m_parent.UserRole == UserRole.Engineering; } }

    [Category(GEN), DisplayName("In-source CID"), DescriptionName("In-source CID", typeof(NativeDescriptions))]
    [NumericCheck("0", "200", 1, Units = "eV")]
    [ShowIf("ShowSourceEnergy")]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    public decimal? SourceEnergy { get { return m_parent.SourceEnergy ?? 0M; } set { m_parent.SourceEnergy = value; } }

    [Browsable(false)]
    internal bool ShowMicroscans { get { return Microscans > 1 || m_parent.UserRole == UserRole.Engineering; } }

    [Category(AIF), DisplayName("Microscans"), DescriptionName("Microscans", typeof(NativeDescriptions))]
    [NumericCheck("1", "10", 0)]
    [ShowIf("ShowMicroscans")]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    public int Microscans { get { return m_parent.Microscans; } set { m_parent.Microscans = value; } }

    /// <summary>
    /// This property and ResolutionD20 both edit the parent's Resolution; ShowIf on HasD20 decides
    /// which choice list is shown.
    /// </summary>
    [Category(AIF), DisplayName("Resolution"), DescriptionName("Resolution", typeof(NativeDescriptions))]
    [NumericSelection(8750, "{0:N0}")]
    [NumericSelection(17500, "{0:N0}")]
    [NumericSelection(35000, "{0:N0}")]
    [NumericSelection(70000, "{0:N0}")]
    [NumericSelection(140000, "{0:N0}")]
    [NumericSelection(280000, "{0:N0}", If = "HasEnhancedResolution")]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    [ShowIf("HasD20", ShowIfComparison.NotEquals, "1")]
    public decimal Resolution { get { return m_parent.Resolution; } set { m_parent.Resolution = (int)value; } }

    [Category(AIF), DisplayName("Resolution"), DescriptionName("Resolution", typeof(NativeDescriptions))]
    [NumericSelection(15000, "{0:N0}")]
    [NumericSelection(30000, "{0:N0}")]
    [NumericSelection(60000, "{0:N0}")]
    [NumericSelection(120000, "{0:N0}")]
    [NumericSelection(240000, "{0:N0}")]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    [ShowIf("HasD20", ShowIfComparison.Equals, "1")]
    public decimal ResolutionD20 { get { return m_parent.Resolution; } set { m_parent.Resolution = (int)value; } }

    [Category(AIF), DisplayName("AGC target"), DescriptionName("AGC target", typeof(NativeDescriptions))]
    [NumericSelection(500000, "{0:0e0}")]
    [NumericSelection(1000000, "{0:0e0}")]
    [NumericSelection(3000000, "{0:0e0}")]
    [NumericSelection(5000000, "{0:0e0}")]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    public int AgcTarget { get { return m_parent.AgcTarget; } set { m_parent.AgcTarget = value; } }

    [Browsable(false)]
    internal decimal MaxInjectTimeMaximum { get { return m_instrumentValues.MaxInjectTimeMaximum; } }

    [Browsable(false)]
    internal decimal MaxInjectTimeMinimum { get { return m_parent.MaxInjectTimeMinimum; } }

    [Category(AIF), DisplayName("Maximum IT"), DescriptionName("Maximum IT", typeof(NativeDescriptions))]
    [NumericSelection(0, "auto")]
    [NumericSelection(50, "{0:F0} {1}")]
    [NumericSelection(100, "{0:F0} {1}")]
    [NumericSelection(200, "{0:F0} {1}")]
    [NumericCheck(nameof(MaxInjectTimeMinimum), nameof(MaxInjectTimeMaximum), 0, Units = "ms;s=1000", MinimumSubstitutes = "auto;")]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    public decimal MaxInjectTime { get { return m_parent.MaxInjectTimeAutoGui; } set { m_parent.MaxInjectTimeAutoGui = value; } }

    [Browsable(false)]
    internal decimal DefaultValueHcd { get { return m_instrumentValues.GetCollisionEnergyDefaultUi(m_instrumentValues.CollisionEnergyModeDefault); } }

    [Category(AIF), DisplayName("CE / stepped CE"), DescriptionName("CE / stepped CE", typeof(NativeDescriptions)), RefreshProperties(RefreshProperties.Repaint)]
    [DefaultValueFor(typeof(decimal), nameof(DefaultValueHcd), Indirect = true)]
    [Editor(typeof(Generic.Editors.CollisionEnergyEditor), typeof(UITypeEditor))]
    [Editor(typeof(Editors.CollisionEnergyConverter), typeof(TypeConverter))]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    public CollisionEnergies HcdEnergyAif { get { return m_parent.HcdEnergies; } set { m_parent.HcdEnergies = value; } }

    [Category(AIF), DisplayName("Scan range"), DescriptionName("Scan range", typeof(NativeDescriptions))]
    public IUiRange MassRange { get { return m_massFactory.CreateFrom(m_parent.MassRange); } set { m_parent.MassRange.Set(value); } }

    [Browsable(false)]
    internal bool ShowSpectrumDataType { get { return m_parent.UserRole == UserRole.Engineering || SpectrumDataType != m_instrumentValues.SpectrumDataTypeDefault; } }

    [Category(AIF), DisplayName("Spectrum data type"), DescriptionName("Spectrum data type", typeof(NativeDescriptions))]
    [ShowIf("ShowSpectrumDataType")]
    [Lend(typeof(PlainAifView), ParentCollect = true)]
    public SpectrumDataType SpectrumDataType { get { return m_parent.SpectrumDataType; } set { m_parent.SpectrumDataType = value; } }

    public override void Inform(Reporter reporter)
    {
      // Runtime is reported inside the General group opened here and closed on the next line but
      // one.
      reporter.StackNewGroups(TM);
        reporter.AddValue("TimeRange", PrometheusElements.Runtime);
      reporter.PopStackNewGroups(TM);

      reporter.AddValue("Polarity", PrometheusElements.Polarity);
      reporter.AddValue("SourceEnergy", PrometheusElements.SourceEnergy);

      reporter.PopStackNewGroups(AIF);
      reporter.AddValue("Microscans", PrometheusElements.Microscans);
      // Reports whichever resolution property is currently visible, matching the HasD20 switch on
      // the two properties.
      reporter.AddValue(HasD20 ? "ResolutionD20" : "Resolution", PrometheusElements.Resolution);
      reporter.AddValue("AgcTarget", PrometheusElements.AgcTarget);
      // The minimum and maximum are passed along with the value, the same bounds the grid's
      // numeric check uses.
      reporter.AddValue("MaxInjectTime", PrometheusElements.MaxInjectTime, MaxInjectTimeMinimum, MaxInjectTimeMaximum);
      reporter.AddValue("HcdEnergyAif", PrometheusElements.HcdEnergies);
      reporter.AddValue("MassRange", PrometheusElements.MassRange);
      reporter.AddValue("SpectrumDataType", PrometheusElements.SpectrumDataType);
    }
    
    [Browsable(false)]
    public override PrometheusAction Node { get { return m_parent; } }
  }
}
