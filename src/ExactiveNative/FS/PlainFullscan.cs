/*
 * Native EMR full-scan experiment, marked with NativeExperimentAttribute, that links only directly
 * under a segment or template, and only when any existing first child there is also native. It
 * accepts neither children nor compound partners. The constructor sets the relevant elements,
 * builds its property view and subscribes to MassRange changes so the isolation range follows the
 * scan range; Dispose removes that handler. New applies defaults inside a delayed update and
 * clears the modified state, and deserialization clips the in-source energy into the instrument's
 * range.
 */
using System;
using Brimerel.MethodEditor.Exactive.FS;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
namespace Brimerel.MethodEditor.ExactiveNative.FS
{
	/// <summary>
	/// EMR - Full Scan
	/// </summary>
	[NativeExperiment]
	class PlainFullscan : CannedExperiment
		{
		/// <summary>
		/// Created once in the constructor and returned by CoreView, so every caller shares the
		/// same view.
		/// </summary>
		PlainFullscanView m_view;
		/// <summary>
		/// The name of the experiment as known from the instrument definition file (or query, or manual).
		/// </summary>
		internal const string ExperimentName = "EMR – Full MS";  //uses n-dash
		/// <summary>A short string to describe the compatible templates.</summary>
		internal const string Templates = "EMR";
		/// <summary>
		/// Create a new Full-Scan instance.
		/// </summary>
		protected internal PlainFullscan(IToolbox toolbox, InstrumentValues instrumentValues)
			: base(toolbox, instrumentValues, Brimerel.Prometheus.Resources.MethodNativeFullMs)
			{
			// Twelve elements are relevant; Check below drops three of them from validation.
			Relevant = PrometheusElements.Resolution |
				PrometheusElements.AgcTarget |
				PrometheusElements.MaxInjectTime |
				PrometheusElements.MassRange |
				PrometheusElements.Runtime |
				PrometheusElements.Polarity |
				PrometheusElements.SourceEnergy |
				PrometheusElements.Name |
				PrometheusElements.IsolationRange |
				PrometheusElements.CollisionEnergy |
				PrometheusElements.Microscans |
				PrometheusElements.SpectrumDataType;
			m_view = new PlainFullscanView(this);
			// Subscribed after the view exists; the handler is removed again in Dispose.
			MassRange.Changed += MassRange_Changed;
			}
		/// <inheritdoc/>
		protected override void Dispose(bool disposeEvenManagedStuff)
			{
			// The handler is removed only on the managed path; the base dispose always runs
			// afterwards.
			if (disposeEvenManagedStuff)
				{
				try
					{
					// Exceptions here are swallowed so that the base dispose still runs.
					MassRange.Changed -= MassRange_Changed;
					}
				catch //best effort
					{
					}
				}
			base.Dispose(disposeEvenManagedStuff);
			}
		void MassRange_Changed(object sender, EventArgs e)
			{
			// Every change to the scan range copies it into the isolation range, so the two stay
			// equal unless IsolationRange is set later on its own.
			IsolationRange.Set(MassRange);
			}
		#region IPrometheusAction Members
		/// <inheritdoc/>
		protected override string XmlName => "Fullscan.2";
		/// <inheritdoc/>
		public override IPrometheusActionView CoreView => m_view;
		/// <inheritdoc/>
		protected override bool InheritParentsMasterId => false;
		/// <inheritdoc/>
		public override PrometheusElements Check
			{
			get
				{
				// Name, CollisionEnergy and SourceEnergy stay relevant but are not checked, which
				// leaves nine elements: Resolution, AgcTarget, MaxInjectTime, MassRange, Runtime,
				// Polarity, IsolationRange, Microscans and SpectrumDataType.
				return Relevant & ~(PrometheusElements.Name | PrometheusElements.CollisionEnergy | PrometheusElements.SourceEnergy);
				}
			}
		/// <inheritdoc/>
		protected override PrometheusAction CreateNewInstance()
			{
			return new PlainFullscan(Toolbox, InstrumentValues);
			}
		/// <inheritdoc/>
		protected override void DeserializeValues(ISerializationDictionary values)
			{
			base.DeserializeValues(values);
			// A null energy stays null. Otherwise it is clamped, for example a value below
			// SourceCidSketchMinimum becomes that minimum and a value above SourceCidMaximum
			// becomes SourceCidMaximum.
			if (SourceEnergy != null) //clip
				SourceEnergy = Math.Min(InstrumentValues.SourceCidMaximum, Math.Max(InstrumentValues.SourceCidSketchMinimum, SourceEnergy.Value));
			}
		#endregion
		#region IAction Members
		/// <inheritdoc/>
		public override decimal MaxInjectTimeMinimum
			{
			get
				{
				// One epsilon below the instrument minimum; New stores this value as the initial
				// maximum inject time, and the view uses it as the lower bound of its numeric
				// check.
				return InstrumentValues.MaxInjectTimeMinimum - InstrumentValues.MaxInjectTimeEpsilon;
				}
			}
		/// <inheritdoc/>
		public override decimal MaxInjectTime
			{
			// Reads and writes go to MaxInjectTimeAuto, so this override and the auto value always
			// hold the same number.
			get { return MaxInjectTimeAuto; }
			set { MaxInjectTimeAuto = value; }
			}
		/// <inheritdoc/>
		public override bool CanCollapse()
			{
			return true;
			}
		/// <inheritdoc/>
		public override bool CanExpand()
			{
			return false;
			}
		/// <inheritdoc/>
		public override bool AcceptsInCompound(IAction orphan)
			{
			return false;
			}
		/// <inheritdoc/>
		public override bool CanLinkTo(IAction parentCandidate)
			{
			// Only a segment or template can be the parent; a null parent fails both is tests, so
			// Children is never touched.
			bool flag = parentCandidate is ISegment || parentCandidate is ITemplate;
			if (flag && parentCandidate.Children.Count > 0)
				{
				// This is the opposite of the test in the generic actions in this document: here
				// the first child must be native, and there it must not be, so the two kinds do
				// not join a parent that began with the other kind.
				flag = parentCandidate.Children[0].HasAttribute<NativeExperimentAttribute>();
				}
			return flag;
			}
		/// <inheritdoc/>
		public override bool Accepts(INode orphan)
			{
			return false;
			}
		/// <inheritdoc/>
		public override void New()
			{
			// The defaults are applied inside one delayed update, which ends when the using block
			// disposes it.
			using (GetDelayedUpdate())
				{
				base.New();
				// new decimal[1] holds one zero, so the default is a single collision energy of 0.
				HcdEnergies = new CollisionEnergies(InstrumentValues, new decimal[1]);
				AgcTarget = 1000000;
				MaxInjectTime = MaxInjectTimeMinimum;
				// Cleared last so the defaults just set do not count as user edits.
				ResetModified();
				}
			}
		/// <inheritdoc/>
		public override string PublicName => ExperimentName;
		/// <inheritdoc/>
		public override string Get(DescriptionType description)
			{
			// Short and Long descriptions return the same fixed text; every other description type
			// falls through to the base.
			if (description == DescriptionType.Short || description == DescriptionType.Long)
				return "Full MS scan with Extended Mass Range";

			return base.Get(description);
			}
		#endregion
		}
}
