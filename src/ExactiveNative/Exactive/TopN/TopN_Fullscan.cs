/*
 * Top-N full scan that accepts exactly one child, a TopN_MsMs or a subclass of it. Its conversion
 * constructor turns a derived instance, such as the TopN_Fullscan2 read from older XML, into a
 * plain TopN_Fullscan that keeps the same Guid, and disposes the source.
 */
using System.Collections.Generic;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.ExactiveNative.Exactive.TopN
	{
	class TopN_Fullscan : Brimerel.MethodEditor.Exactive.TopN.TopN_Fullscan
		{
		internal const string Templates = "General";
		internal TopN_Fullscan(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
			{
			}
		/// <summary>
		/// Conversion constructor: it accepts only a strict subclass instance, copies its state and
		/// Guid into the new object, and then disposes the source, so the caller must stop using
		/// the source afterwards.
		/// </summary>
		internal TopN_Fullscan(TopN_Fullscan source) : this(source.Toolbox, source.InstrumentValues)
			{
			// Passing a plain TopN_Fullscan throws ArgumentException before anything is copied or
			// disposed.
			if (source.GetType() == GetType())
				throw new System.ArgumentException("Parameter must be of a derived class type.", nameof(source));

			source.CopyTo(this);
			// The Guid is assigned after CopyTo, so the replacement keeps the identity of the node
			// it replaces.
			Guid = source.Guid;
			source.Dispose();
			}

		/// <inheritdoc/>
		protected override PrometheusAction CreateNewInstance()
			{
			return new TopN_Fullscan(Toolbox, InstrumentValues);
			}
		/// <inheritdoc/>
		public override bool Accepts(INode orphan)
			{
			if (orphan == null)
				return false;
			// At most one child is allowed; a second orphan is refused even if it is a TopN_MsMs.
			if (Children.Count > 0)
				return false;
			// The is test also admits subclasses such as TopN_MsMs2.
			if (orphan is TopN_MsMs) //most specific
				{
				return true;
				}
			return false; // not otherwise
			}
		/// <inheritdoc/>
		public override bool CanLinkTo(IAction parentCandidate)
			{
			var flag = base.CanLinkTo(parentCandidate);
			if (flag && parentCandidate.Children.Count > 0)
				{
				flag = !parentCandidate.Children[0].HasAttribute<NativeExperimentAttribute>();
				}
			return flag;
			}
		}
	}
