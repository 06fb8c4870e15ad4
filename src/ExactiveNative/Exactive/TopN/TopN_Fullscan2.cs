/*
 * Reads nodes stored under the "TopN.2" XML name, finishes deserialization, and returns a plain
 * TopN_Fullscan converted from itself. The converting constructor disposes this instance, so
 * callers must use the returned node.
 */
using System.Xml;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.ExactiveNative.Exactive.TopN
	{
	class TopN_Fullscan2 : TopN_Fullscan
		{
		internal TopN_Fullscan2(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
			{
			}
		/// <inheritdoc/>
		public override INode Deserialize(XmlNode node)
			{
			base.Deserialize(node);
			// Deserialization is finished before the conversion, so CopyTo sees the completed
			// state.
			FinishDeserialization();
			return new TopN_Fullscan(this);
			}
		/// <inheritdoc/>
		protected override PrometheusAction CreateNewInstance()
			{
			return new TopN_Fullscan2(Toolbox, InstrumentValues);
			}
		/// <inheritdoc/>
		protected override string XmlName => "TopN.2";
		}
	}
