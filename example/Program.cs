// The host's part of loading the ExactiveNative plug-in, and no more: it creates the instrument values as the
// editor does, the toolbox over them, hands the toolbox to each factory of Factories.Get() and prints its tools.
using System;
using System.Linq;
using Brimerel.MethodEditor.Exactive;
using Brimerel.MethodEditor.ExactiveNative;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Toolbox;

namespace Example
{
	static class Program
	{
		static void Main()
		{
			var toolbox = new MethodToolbox(new NativeValues("", null, new PrometheusValues("", null)));
			foreach (var provider in Factories.Get())
				foreach (var factory in provider.MethodEditorFactories)
				{
					var tools = toolbox.Add(factory);
					Console.WriteLine(factory.Name);
					foreach (var template in tools.Where(t => t.Templates != null).GroupBy(t => t.Templates))
					{
						Console.WriteLine("  " + template.Key + ":");
						foreach (var tool in template)
						{
							Console.WriteLine("    " + tool.Node.PublicName);
							foreach (PrometheusAction child in tool.Node.CompoundChildren.Concat(tool.Node.Children))
								Console.WriteLine("      + " + child.PublicName);
						}
					}
					Console.WriteLine("  hidden tools: " + tools.Count(t => t.Templates == null));
				}
		}
	}
}
