/*
 * Reads nodes stored under the "TopN_MsMs.2" XML name and, after finishing deserialization,
 * returns a plain TopN_MsMs built from itself. This instance is disposed in that conversion, so
 * only the returned node is valid.
 */
using System.Xml;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.PropertyGrids;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Brimerel.MethodEditor.ExactiveNative.Exactive.TopN
	{
	class TopN_MsMs2 : TopN_MsMs
		{
		internal TopN_MsMs2(IToolbox toolbox, InstrumentValues instrumentValues) : base(toolbox, instrumentValues)
			{
			}
		/// <inheritdoc/>
		public override INode Deserialize(XmlNode node)
			{
			base.Deserialize(node);
			FinishDeserialization();
			return new TopN_MsMs(this);
			}
		/// <inheritdoc/>
		protected override PrometheusAction CreateNewInstance()
			{
			return new TopN_MsMs2(Toolbox, InstrumentValues);
			}
		/// <inheritdoc/>
		public override void New()
			{
			// New adds nothing to the base behaviour.
			base.New();
			}

		/// <inheritdoc/>
		protected override string XmlName => "TopN_MsMs.2";
		}
	}
