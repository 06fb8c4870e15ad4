/*
 * Generic full-scan action whose copies are rebuilt with the same toolbox and instrument values.
 * It keeps the base linking rules but refuses any parent whose first child carries
 * NativeExperimentAttribute, which keeps it apart from the native EMR full scan.
 */
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.ExactiveNative.Exactive.FS
	{
	/// <summary>
	/// FS - Full Scan
	/// </summary>
	class PlainFullscan : Brimerel.MethodEditor.Exactive.FS.PlainFullscan
		{
		internal const string Templates = "General";
		internal PlainFullscan(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
			{
			}
		/// <inheritdoc/>
		protected override PrometheusAction CreateNewInstance()
			{
			return new PlainFullscan(Toolbox, InstrumentValues);
			}
		/// <inheritdoc/>
		public override bool CanLinkTo(IAction parentCandidate)
			{
			var flag = base.CanLinkTo(parentCandidate);
			// Null is never dereferenced here as long as the base returns false for a null parent,
			// because the && skips the Children access.
			if (flag && parentCandidate.Children.Count > 0)
				{
				flag = !parentCandidate.Children[0].HasAttribute<NativeExperimentAttribute>();
				}
			return flag;
			}
		}
	}
