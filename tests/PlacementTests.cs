/*
 * Builds experiments from the toolbox that Host.Load returns and checks three things. Each
 * experiment takes its tool's class, toolbox and instrument values. Linking an experiment under a
 * parent keeps it only where the expected result says it belongs. A legacy TopN experiment, once
 * saved and loaded back, becomes the current class with the same Guid, resolution, AGC target and
 * saved XML. Every test loads a fresh toolbox, so no state passes between cases.
 */
using System;
using System.Linq;
using System.Xml;
using Brimerel.MethodEditor.ExactiveNative.Exactive.FS_AIF;
using Brimerel.MethodEditor.ExactiveNative.Exactive.TopN;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox;
using Xunit;

namespace ExactiveNative.Tests
{
	/// <summary>Where each experiment may go in a method, and loading legacy TopN methods.</summary>
	public class PlacementTests
	{
		/// <summary>
		/// Matches the node's exact runtime type, so a subclass node is not taken. First throws
		/// when no tool has that type.
		/// </summary>
		static PrometheusAction Make(MethodToolbox toolbox, Type type)
		{
			return toolbox.Create(toolbox.Tools.First(t => t.Node.GetType() == type));
		}

		/// <summary>
		/// The two child experiment names are looked up by node type. Every other name goes through
		/// Tool(name).
		/// </summary>
		static PrometheusAction Make(MethodToolbox toolbox, string tool)
		{
			switch (tool)
			{
				case "TopN MS²": return Make(toolbox, typeof(TopN_MsMs));
				case "NG-DIA fragmentation": return Make(toolbox, typeof(FsAifFragmentation));
				default: return toolbox.Create(toolbox.Tool(tool));
			}
		}

		[Fact]
		public void NewExperimentFromEachToolIsOfTheToolsClass()
		{
			MethodToolbox toolbox = Host.Load();

			foreach (INodeInfo tool in toolbox.Tools)
			{
				PrometheusAction experiment = toolbox.Create(tool);
				Assert.IsType(tool.Node.GetType(), experiment);
				Assert.Same(toolbox, experiment.Toolbox);
				// Same checks identity, so the experiment must share the tool node's
				// InstrumentValues object, not an equal copy.
				Assert.Same(tool.Node.InstrumentValues, experiment.InstrumentValues);
			}
		}

		/// <summary>Parents: a segment "empty", or holding first a "native" or an "exactive" experiment; an experiment made from a tool, "+" one child already.</summary>
		[Theory]
		[InlineData("EMR – Full MS", "empty", true)]
		[InlineData("EMR – Full MS", "native", true)]
		[InlineData("EMR – Full MS", "exactive", false)]
		[InlineData("EMR – AIF", "empty", true)]
		[InlineData("EMR – AIF", "native", true)]
		[InlineData("EMR – AIF", "exactive", false)]
		[InlineData("Full MS", "empty", true)]
		[InlineData("Full MS", "native", false)]
		[InlineData("Full MS", "exactive", true)]
		[InlineData("AIF", "native", false)]
		[InlineData("AIF", "exactive", true)]
		[InlineData("NG-DIA", "native", false)]
		[InlineData("NG-DIA", "exactive", true)]
		[InlineData("TopN", "native", false)]
		[InlineData("TopN", "exactive", true)]
		[InlineData("TopN MS²", "TopN", true)]
		[InlineData("TopN MS²", "TopN+", false)]
		[InlineData("TopN MS²", "empty", false)]
		[InlineData("TopN MS²", "NG-DIA", false)]
		[InlineData("NG-DIA fragmentation", "NG-DIA", true)]
		[InlineData("NG-DIA fragmentation", "NG-DIA+", false)]
		[InlineData("NG-DIA fragmentation", "TopN", false)]
		[InlineData("NG-DIA fragmentation", "empty", false)]
		[InlineData("TopN MS²", "EMR – Full MS", false)]
		[InlineData("NG-DIA fragmentation", "EMR – AIF", false)]
		[InlineData("EMR – Full MS", "EMR – Full MS", false)]
		public void ExperimentLinksOnlyWhereItMayGo(string child, string parent, bool linked)
		{
			MethodToolbox toolbox = Host.Load();
			IAction target;
			switch (parent)
			{
				case "empty": target = new Segment(); break;
				case "native": target = new Segment { Children = { Make(toolbox, "EMR – AIF") } }; break;
				case "exactive": target = new Segment { Children = { Make(toolbox, "AIF") } }; break;
				// "TopN+" and "NG-DIA+" use the tool's own node, which already holds one child.
				// The plugin test shows a single TopN MS² in TopN's Children and a single NG-DIA
				// fragmentation in NG-DIA's CompoundChildren, so a second child is expected to be
				// refused.
				case "TopN+": target = toolbox.Tool("TopN").Node; break;
				case "NG-DIA+": target = toolbox.Tool("NG-DIA").Node; break;
				default: target = Make(toolbox, parent); break;
			}
			PrometheusAction experiment = Make(toolbox, child);

			toolbox.EstablishLink(target, experiment);

			// Either child list counts as linked, because NG-DIA keeps its fragmentation under
			// CompoundChildren rather than Children.
			Assert.Equal(linked, target.Children.Contains(experiment) || target.CompoundChildren.Contains(experiment));
		}

		[Theory]
		[InlineData(typeof(TopN_Fullscan2), typeof(TopN_Fullscan))]
		[InlineData(typeof(TopN_MsMs2), typeof(TopN_MsMs))]
		public void LegacyTopNLoadsAsTheCurrentExperiment(Type legacy, Type current)
		{
			MethodToolbox toolbox = Host.Load();
			PrometheusAction old = Make(toolbox, legacy);
			// These values are set before saving so the round trip can show they survive the
			// change from the legacy class to the current one.
			old.Resolution = 35000;
			old.AgcTarget = 3000000;
			XmlElement saved = toolbox.Save(old, new XmlDocument());

			var loaded = (PrometheusAction)toolbox.Load(saved);

			Assert.IsType(current, loaded);
			Assert.Equal(old.Guid, loaded.Guid);
			Assert.Equal(35000, loaded.Resolution);
			Assert.Equal(3000000, loaded.AgcTarget);
			// Saving the loaded experiment must reproduce the legacy save's inner XML exactly,
			// including 35000 and 3000000.
			Assert.Equal(saved.InnerXml, toolbox.Save(loaded, new XmlDocument()).InnerXml);
		}
	}
}
