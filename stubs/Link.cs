// Stand-in for the Brimerel Method Editor host (not the real editor): the method's nodes, the plug-in
// loading interfaces, the toolbox, plain geometry, serialisation and ranges, with the members that the
// ExactiveNative plug-in calls and the least code that lets it run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Link
{
	public interface INode
	{
		/// <summary>Whether the node's class carries the attribute T.</summary>
		bool HasAttribute<T>() where T : Attribute;
	}

	public interface IAction : INode
	{
		IList<INode> Children { get; }
		IList<INode> CompoundChildren { get; }
		bool CanLinkTo(IAction parentCandidate);
		bool Accepts(INode orphan);
		bool AcceptsInCompound(IAction orphan);
	}

	public interface ISegment : IAction
	{
	}

	public interface ITemplate : IAction
	{
	}

	/// <summary>The node of the method's drawing that is being painted.</summary>
	public interface IActivityNode
	{
	}

	/// <summary>A segment (or template) of a method: the parent that experiments link to.</summary>
	public class Segment : ISegment, ITemplate
	{
		public IList<INode> Children { get; } = new List<INode>();
		public IList<INode> CompoundChildren { get; } = new List<INode>();
		public bool HasAttribute<T>() where T : Attribute { return GetType().IsDefined(typeof(T), true); }
		public bool CanLinkTo(IAction parentCandidate) { return false; }
		/// <summary>Any experiment that can link to the segment.</summary>
		public bool Accepts(INode orphan) { return true; }
		public bool AcceptsInCompound(IAction orphan) { return false; }
	}
}

namespace Brimerel.MethodEditor.Link.Management
{
	public interface IFactoryProvider
	{
		IList<IFactory> MethodEditorFactories { get; }
	}

	public interface IFactory
	{
		string Name { get; }
		IList<Toolbox.INodeInfo> GetNodes();
		Toolbox.IToolbox Toolbox { get; set; }
	}
}

namespace Brimerel.MethodEditor.Link.Toolbox
{
	public interface IPosition
	{
		decimal X { get; }
		decimal Y { get; }
	}

	public interface ISpan
	{
		decimal Width { get; }
		decimal Height { get; }
	}

	public interface IArea : IPosition, ISpan
	{
	}

	public class Area : IArea
	{
		public Area(decimal x, decimal y, decimal width, decimal height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public decimal X { get; }
		public decimal Y { get; }
		public decimal Width { get; }
		public decimal Height { get; }
	}

	/// <summary>Where a node is drawn.</summary>
	public interface IImageManager
	{
		IArea Area { get; set; }
	}

	public class ImageManager : IImageManager
	{
		public ImageManager(ISpan size)
		{
			Area = new Area(0, 0, size.Width, size.Height);
		}

		public IArea Area { get; set; }
	}

	/// <summary>A tool of the toolbox: the experiment it makes, and the templates that show it.</summary>
	public interface INodeInfo
	{
		PrometheusAction Node { get; }
		/// <summary>"General" or "EMR"; null for a hidden tool.</summary>
		string Templates { get; }
	}

	/// <summary>A tool that is not shown, kept to load saved methods.</summary>
	public class HiddenTool : INodeInfo
	{
		public HiddenTool(PrometheusAction node)
		{
			Node = node;
		}

		public PrometheusAction Node { get; }
		public string Templates => null;
	}

	/// <summary>A tool shown in the templates named.</summary>
	public class ToolTemplate : INodeInfo
	{
		public ToolTemplate(PrometheusAction node, string templates)
		{
			Node = node;
			Templates = templates;
		}

		public PrometheusAction Node { get; }
		public string Templates { get; }
	}

	public interface IToolbox
	{
		InstrumentValues InstrumentValues { get; }
		SerializeToolbox SerializeToolbox { get; }
		void EstablishLink(IAction parent, IAction child);
		IUiRange CreateTimeRangePresenter(decimal minimum, decimal maximum, int fractionalDigits, decimal minimumDuration,
			bool withDefault = false, string unit = "min", object x = null, object y = null);
	}

	/// <summary>
	/// The editor's toolbox over the instrument values: it hands itself to the plug-in's factories, keeps
	/// their tools, and makes, saves and loads experiments through them.
	/// </summary>
	public class MethodToolbox : IToolbox
	{
		readonly List<INodeInfo> m_tools = new List<INodeInfo>();

		public MethodToolbox(InstrumentValues instrumentValues)
		{
			InstrumentValues = instrumentValues;
		}

		public InstrumentValues InstrumentValues { get; }
		public SerializeToolbox SerializeToolbox { get; } = new SerializeToolbox();
		/// <summary>The tools of the factories added.</summary>
		public IList<INodeInfo> Tools => m_tools;

		/// <summary>Hands the toolbox to the factory and keeps its tools.</summary>
		public IList<INodeInfo> Add(IFactory factory)
		{
			factory.Toolbox = this;
			IList<INodeInfo> tools = factory.GetNodes();
			m_tools.AddRange(tools);
			return tools;
		}

		/// <summary>Links the child under the parent where the parent takes it.</summary>
		public void EstablishLink(IAction parent, IAction child)
		{
			if (parent.AcceptsInCompound(child))
				parent.CompoundChildren.Add(child);
			else if (parent.Accepts(child) && child.CanLinkTo(parent))
				parent.Children.Add(child);
		}

		public IUiRange CreateTimeRangePresenter(decimal minimum, decimal maximum, int fractionalDigits, decimal minimumDuration,
			bool withDefault = false, string unit = "min", object x = null, object y = null)
		{
			return new MassRangePresenterWithLowerCutOff(() => minimum, () => maximum, () => maximum, () => minimumDuration, fractionalDigits, 0, withDefault);
		}

		/// <summary>A new experiment of the tool's class.</summary>
		public PrometheusAction Create(INodeInfo tool)
		{
			PrometheusAction experiment = tool.Node.CreateNewInstance();
			experiment.New();
			return experiment;
		}

		/// <summary>The experiment as a method element named by its XmlName.</summary>
		public XmlElement Save(PrometheusAction experiment, XmlDocument document)
		{
			XmlElement element = document.CreateElement(experiment.XmlName);
			element.SetAttribute("Guid", experiment.Guid.ToString());
			foreach (XmlNode value in SerializeToolbox.ToXml(SerializeToolbox.ToDictionary(experiment.SerializeValues()), document))
				element.AppendChild(value);
			return element;
		}

		/// <summary>Loads a method element through the tool of the same XmlName.</summary>
		public INode Load(XmlNode element)
		{
			INodeInfo tool = m_tools.First(t => t.Node.XmlName == element.Name);
			return tool.Node.CreateNewInstance().Deserialize(element);
		}
	}
}

namespace Brimerel.MethodEditor.Link.Toolbox.Serialization
{
	public interface ISerializationObject
	{
		string Name { get; }
		string Value { get; }
	}

	/// <summary>Saved values by name; null for a name it does not hold.</summary>
	public interface ISerializationDictionary : IEnumerable<ISerializationObject>
	{
		string this[string name] { get; }
	}

	public class SerializationObject : ISerializationObject
	{
		public SerializationObject(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }
		public string Value { get; }
	}

	/// <summary>Turns saved values into dictionaries, and dictionaries into XML and back.</summary>
	public class SerializeToolbox
	{
		public ISerializationDictionary ToDictionary(List<ISerializationObject> values)
		{
			return new SerializationDictionary(values);
		}

		public IList<XmlNode> ToXml(ISerializationDictionary values, XmlDocument document)
		{
			var nodes = new List<XmlNode>();
			foreach (ISerializationObject value in values)
			{
				XmlElement element = document.CreateElement("Value");
				element.SetAttribute("Name", value.Name);
				element.InnerText = value.Value;
				nodes.Add(element);
			}
			return nodes;
		}

		public ISerializationDictionary FromXml(IEnumerable<XmlNode> nodes)
		{
			return new SerializationDictionary(nodes.OfType<XmlElement>().Select(e => new SerializationObject(e.GetAttribute("Name"), e.InnerText)));
		}

		class SerializationDictionary : ISerializationDictionary
		{
			readonly Dictionary<string, ISerializationObject> m_values = new Dictionary<string, ISerializationObject>();

			internal SerializationDictionary(IEnumerable<ISerializationObject> values)
			{
				foreach (ISerializationObject value in values)
					m_values[value.Name] = value;
			}

			public string this[string name]
			{
				get
				{
					ISerializationObject value;
					return m_values.TryGetValue(name, out value) ? value.Value : null;
				}
			}

			public IEnumerator<ISerializationObject> GetEnumerator() { return m_values.Values.GetEnumerator(); }
			IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		}
	}
}

namespace Brimerel.MethodEditor.Link.Data
{
	public interface IChanged
	{
		event EventHandler Changed;
	}

	public delegate decimal ValueProxy();

	/// <summary>A mass or time range of an experiment.</summary>
	public class Range : IChanged
	{
		public Range(decimal low, decimal high)
		{
			Low = low;
			High = high;
		}

		public decimal Low { get; private set; }
		public decimal High { get; private set; }
		public event EventHandler Changed;

		public void Set(Range range) { Set(range.Low, range.High); }
		public void Set(IUiRange range) { Set(range.Low, range.High); }

		void Set(decimal low, decimal high)
		{
			if (low == Low && high == High)
				return;
			Low = low;
			High = high;
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public override string ToString()
		{
			return Low.ToString(CultureInfo.InvariantCulture) + "-" + High.ToString(CultureInfo.InvariantCulture);
		}

		internal static Range Parse(string text)
		{
			string[] ends = text.Split('-');
			return new Range(decimal.Parse(ends[0], CultureInfo.InvariantCulture), decimal.Parse(ends[1], CultureInfo.InvariantCulture));
		}
	}

	/// <summary>A range as the property page shows and edits it.</summary>
	public interface IUiRange
	{
		decimal Low { get; }
		decimal High { get; }
		/// <summary>A range of the presenter's limits with the values of the range given.</summary>
		IUiRange CreateFrom(Range range);
	}

	/// <summary>
	/// Presents a range within its limits: it refuses a low end below the minimum or above the lower cut-off,
	/// a high end above the maximum and a width below the minimum width, and rounds to the fractions.
	/// </summary>
	public class MassRangePresenterWithLowerCutOff : IUiRange
	{
		readonly ValueProxy m_minimum, m_maximum, m_lowerCutOff, m_minimumWidth;
		readonly int m_fractions;

		public MassRangePresenterWithLowerCutOff(ValueProxy minimum, ValueProxy maximum, ValueProxy lowerCutOff, ValueProxy minimumWidth,
			int fractions, int ratioMaximum, bool inclusive)
		{
			m_minimum = minimum;
			m_maximum = maximum;
			m_lowerCutOff = lowerCutOff;
			m_minimumWidth = minimumWidth;
			m_fractions = fractions;
		}

		public decimal Low { get; private set; }
		public decimal High { get; private set; }

		public IUiRange CreateFrom(Range range)
		{
			decimal low = Math.Round(range.Low, m_fractions), high = Math.Round(range.High, m_fractions);
			if (low < m_minimum() || low > m_lowerCutOff())
				throw new ArgumentOutOfRangeException(nameof(range), low, "The low end must lie from " + m_minimum() + " to " + m_lowerCutOff() + ".");
			if (high > m_maximum())
				throw new ArgumentOutOfRangeException(nameof(range), high, "The high end must not exceed " + m_maximum() + ".");
			if (high - low < m_minimumWidth())
				throw new ArgumentOutOfRangeException(nameof(range), high - low, "The range must be at least " + m_minimumWidth() + " wide.");
			return new MassRangePresenterWithLowerCutOff(m_minimum, m_maximum, m_lowerCutOff, m_minimumWidth, m_fractions, 0, false) { Low = low, High = high };
		}

		public override string ToString()
		{
			return new Range(Low, High).ToString();
		}
	}
}

namespace Brimerel.MethodEditor.Link.PropertyGrids
{
	/// <summary>The order of the property page's categories, separated by ';'.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CategorySortAttribute : Attribute
	{
		public CategorySortAttribute(string order) { Order = order; }
		public string Order { get; }
	}

	/// <summary>The key of the property's description in the descriptions type.</summary>
	public class DescriptionNameAttribute : Attribute
	{
		public DescriptionNameAttribute(string key, Type descriptions)
		{
			Key = key;
			Descriptions = descriptions;
		}

		public string Key { get; }
		public Type Descriptions { get; }
	}

	public class LendAttribute : Attribute
	{
		public LendAttribute(Type type) { Type = type; }
		public Type Type { get; }
		public bool ParentCollect { get; set; }
	}

	/// <summary>The limits (numbers or names of properties) and fractional digits of a number.</summary>
	public class NumericCheckAttribute : Attribute
	{
		public NumericCheckAttribute(string minimum, string maximum, int fractionalDigits)
		{
			Minimum = minimum;
			Maximum = maximum;
			FractionalDigits = fractionalDigits;
		}

		public string Minimum { get; }
		public string Maximum { get; }
		public int FractionalDigits { get; }
		public string Units { get; set; }
		public string MinimumSubstitutes { get; set; }
	}

	/// <summary>A value to select, with its format.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class NumericSelectionAttribute : Attribute
	{
		public NumericSelectionAttribute(int value, string format)
		{
			Value = value;
			Format = format;
		}

		public int Value { get; }
		public string Format { get; }
		/// <summary>The property that must be true to offer the value.</summary>
		public string If { get; set; }
	}

	public enum ShowIfComparison
	{
		SilentEqual,
		Equals,
		NotEquals
	}

	/// <summary>Shows the property where the property named compares as given.</summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class ShowIfAttribute : Attribute
	{
		public ShowIfAttribute(string property) : this(property, ShowIfComparison.Equals, "True")
		{
		}

		public ShowIfAttribute(string property, ShowIfComparison comparison, string value)
		{
			Property = property;
			Comparison = comparison;
			Value = value;
		}

		public string Property { get; }
		public ShowIfComparison Comparison { get; }
		public string Value { get; }
	}

	/// <summary>The property that holds the default value.</summary>
	public class DefaultValueForAttribute : Attribute
	{
		public DefaultValueForAttribute(Type type, string property)
		{
			Type = type;
			Property = property;
		}

		public Type Type { get; }
		public string Property { get; }
		public bool Indirect { get; set; }
	}
}
