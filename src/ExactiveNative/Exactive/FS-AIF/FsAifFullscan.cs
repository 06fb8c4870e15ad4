/*
 * Full-scan step of the FS-AIF pair, whose copies are rebuilt with the same toolbox and instrument
 * values. It links like the other generic actions, never under a parent whose first child is
 * native. As a compound it holds at most one partner, which must be an FsAifFragmentation.
 */
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.ExactiveNative.Exactive.FS_AIF
	{
	/// <summary>
	/// FS-AIF - Full Scan - AIF
	/// </summary>
	class FsAifFullscan : Brimerel.MethodEditor.Exactive.FS_AIF.FsAifFullscan
		{
		internal const string Templates = "General";
		internal FsAifFullscan(IToolbox toolbox, InstrumentValues instrumentValues)
			: base(toolbox, instrumentValues)
			{
			}
		/// <inheritdoc/>
		protected override PrometheusAction CreateNewInstance()
			{
			return new FsAifFullscan(Toolbox, InstrumentValues);
			}
		/// <inheritdoc/>
		public override bool CanLinkTo(IAction parentCandidate)
			{
			var flag = base.CanLinkTo(parentCandidate);
			// Only the first child is inspected; later children of the parent do not affect the
			// result.
			if (flag && parentCandidate.Children.Count > 0)
				{
				flag = !parentCandidate.Children[0].HasAttribute<NativeExperimentAttribute>();
				}
			return flag;
			}
		/// <inheritdoc/>
		public override bool AcceptsInCompound(IAction orphan)
			{
			if (orphan == null)
				return false;
			// Once one compound child exists, every further orphan is refused, so the pair stays
			// at one full scan and one fragmentation.
			if (CompoundChildren.Count > 0)
				return false;
			// Exact type comparison, so a subclass of FsAifFragmentation is not accepted.
			if (orphan.GetType() == typeof(FsAifFragmentation)) //most specific
				{
				return true;
				}
			return false; // not otherwise
			}

		}
	}
