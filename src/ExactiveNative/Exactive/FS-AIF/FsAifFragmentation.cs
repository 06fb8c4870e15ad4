/*
 * Fragmentation step of the FS-AIF pair, whose copies are rebuilt with the same toolbox and
 * instrument values. It links only under an FsAifFullscan parent.
 */
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.ExactiveNative.Exactive.FS_AIF
	{
	class FsAifFragmentation : Brimerel.MethodEditor.Exactive.FS_AIF.FsAifFragmentation
		{
		internal FsAifFragmentation(IToolbox toolbox, InstrumentValues instrumentValues)
			: base(toolbox, instrumentValues)
			{
			}
		protected override PrometheusAction CreateNewInstance()
			{
			return new FsAifFragmentation(Toolbox, InstrumentValues);
			}
		/// <inheritdoc/>
		public override bool CanLinkTo(IAction parentCandidate)
			{
			if (parentCandidate == null)
				return false;
			// The exact runtime type is compared, so a class derived from FsAifFullscan is
			// refused; a null parent was already turned away above.
			if (parentCandidate.GetType() == typeof(FsAifFullscan))
				{
				return true;
				}
			return false;
			}
		}
	}
