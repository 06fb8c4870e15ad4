/*
 * Checks that loading the plugin yields exactly one method editor factory, named ExactiveNative.
 * It also checks that the toolbox shows six templated tools in order, with TopN holding one TopN
 * MS² child and NG-DIA one NG-DIA fragmentation compound child.
 */
using System.Linq;
using Brimerel.MethodEditor.ExactiveNative;
using Brimerel.MethodEditor.Generic;
using Xunit;

namespace ExactiveNative.Tests
{
	public class PluginTests
	{
		[Fact]
		public void LoadingThePluginGivesTheNativeToolbox()
		{
			var factory = Factories.Get().SelectMany(p => p.MethodEditorFactories).Single();
			Assert.Equal("ExactiveNative", factory.Name);

			var toolbox = Host.Load();
			// Tools with null Templates are dropped, which keeps the child experiments out of this
			// list.
			var visible = toolbox.Tools.Where(t => t.Templates != null).Select(t => t.Templates + ": " + t.Node.PublicName);
			Assert.Equal(new[] { "General: Full MS", "General: AIF", "General: NG-DIA", "General: TopN", "EMR: EMR – Full MS", "EMR: EMR – AIF" }, visible);

			var ngDia = toolbox.Tool("NG-DIA").Node;
			Assert.Equal("NG-DIA fragmentation", ((PrometheusAction)ngDia.CompoundChildren.Single()).PublicName);
			var topN = toolbox.Tool("TopN").Node;
			Assert.Equal("TopN MS²", ((PrometheusAction)topN.Children.Single()).PublicName);
		}
	}
}
