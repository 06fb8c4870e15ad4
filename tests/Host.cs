/*
 * Loads the plug-in into a fresh toolbox over native values for the given D20 flag and finds its
 * tools by public name.
 */
using System.Linq;
using Brimerel.MethodEditor.Exactive;
using Brimerel.MethodEditor.ExactiveNative;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.Prometheus.Data;

namespace ExactiveNative.Tests
{
	/// <summary>Loads the plug-in as the editor does: instrument values, the toolbox over them, Factories.Get().</summary>
	static class Host
	{
		internal static MethodToolbox Load(bool hasD20 = false)
		{
			var properties = new InstrumentProperties { HasD20 = hasD20 };
			var toolbox = new MethodToolbox(new NativeValues("", properties, new PrometheusValues("", properties)));
			foreach (var factory in Factories.Get().SelectMany(p => p.MethodEditorFactories))
				toolbox.Add(factory);
			return toolbox;
		}

		internal static INodeInfo Tool(this MethodToolbox toolbox, string publicName)
		{
			// Only tools with templates count, and the first match wins. First throws when no tool
			// has the name.
			return toolbox.Tools.First(t => t.Templates != null && t.Node.PublicName == publicName);
		}
	}
}
