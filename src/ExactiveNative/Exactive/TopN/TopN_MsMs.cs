/*
 * Top-N MS/MS child action that links only under a TopN_Fullscan or one of its subclasses. Its
 * conversion constructor replaces a derived instance with a plain TopN_MsMs that keeps the same
 * Guid, and disposes the source.
 */
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.ExactiveNative.Exactive.TopN
	{
	class TopN_MsMs : Brimerel.MethodEditor.Exactive.TopN.TopN_MsMs
		{
		internal TopN_MsMs(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
			{
			}

		/// <summary>
		/// Only a strict subclass instance is accepted; a plain TopN_MsMs throws. After copying
		/// state and Guid, the source is disposed.
		/// </summary>
		internal TopN_MsMs(TopN_MsMs source) : this(source.Toolbox, source.InstrumentValues)
			{
			if (source.GetType() == GetType())
				throw new System.ArgumentException("Parameter must be of a derived class type.", nameof(source));

			source.CopyTo(this);
			Guid = source.Guid;
			source.Dispose();
			}

		/// <inheritdoc/>
		protected override PrometheusAction CreateNewInstance()
			{
			return new TopN_MsMs(Toolbox, InstrumentValues);
			}
		/// <inheritdoc/>
		public override bool CanLinkTo(IAction parentCandidate)
			{
			if (parentCandidate == null)
				return false;
			// The is test also matches TopN_Fullscan2, so a child can link while its parent is
			// still the derived form.
			if (parentCandidate is TopN_Fullscan) //most specific
				{
				return true;
				}
			return false; // not otherwise
			}
		}
	}
