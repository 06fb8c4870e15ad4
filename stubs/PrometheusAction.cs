// Stand-in for the Brimerel Method Editor host (not the real editor): the experiment base that the
// plug-in's experiments derive from, their views, summary reporter and drawing, with the members that the
// ExactiveNative plug-in calls and the least code that lets it run. The Exactive experiments at the end are
// the host's, reduced to their names.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;

namespace Brimerel.MethodEditor.Generic
{
	[Flags]
	public enum PrometheusElements : long
	{
		Resolution = 1 << 0,
		AgcTarget = 1 << 1,
		MaxInjectTime = 1 << 2,
		MassRange = 1 << 3,
		Runtime = 1 << 4,
		Polarity = 1 << 5,
		SourceEnergy = 1 << 6,
		Name = 1 << 7,
		IsolationRange = 1 << 8,
		CollisionEnergy = 1 << 9,
		Microscans = 1 << 10,
		SpectrumDataType = 1 << 11,
		HcdEnergies = 1 << 12,
		DefaultChargeState = 1 << 13,
		Lockmass = 1 << 14
	}

	public enum DescriptionType
	{
		Short,
		Long,
		Title,
		Description
	}

	public enum InstrumentPolarity
	{
		Positive,
		Negative
	}

	public enum SpectrumDataType
	{
		Centroid,
		Profile
	}

	/// <summary>One or more (stepped) collision energies.</summary>
	public class CollisionEnergies
	{
		public CollisionEnergies(InstrumentValues instrumentValues, decimal[] energies)
		{
			Energies = energies;
		}

		public decimal[] Energies { get; }

		public override string ToString()
		{
			return string.Join(", ", Energies.Select(e => e.ToString(CultureInfo.InvariantCulture)));
		}

		internal static CollisionEnergies Parse(InstrumentValues instrumentValues, string text)
		{
			return new CollisionEnergies(instrumentValues, text.Split(',').Select(e => decimal.Parse(e, CultureInfo.InvariantCulture)).ToArray());
		}
	}

	/// <summary>An experiment of a method, with the values that it stores.</summary>
	public abstract class PrometheusAction : IAction, IDisposable
	{
		protected PrometheusAction(IToolbox toolbox, InstrumentValues instrumentValues)
		{
			Toolbox = toolbox;
			InstrumentValues = instrumentValues;
			Guid = System.Guid.NewGuid();
		}

		public IToolbox Toolbox { get; }
		public InstrumentValues InstrumentValues { get; }
		public UserRole UserRole => InstrumentValues.UserRole;
		public Guid Guid { get; set; }
		public PrometheusElements Relevant { get; set; }
		/// <summary>The elements that the editor checks.</summary>
		public virtual PrometheusElements Check => Relevant;

		public Range Runtime { get; } = new Range(0, 0);
		public Range MassRange { get; } = new Range(0, 0);
		public Range IsolationRange { get; } = new Range(0, 0);
		public InstrumentPolarity Polarity { get; set; }
		public decimal? SourceEnergy { get; set; }
		public int Microscans { get; set; }
		public int Resolution { get; set; }
		public int AgcTarget { get; set; }
		/// <summary>The maximum injection time in ms; -1 is "auto".</summary>
		public virtual decimal MaxInjectTime { get; set; }
		public virtual decimal MaxInjectTimeMinimum => InstrumentValues.MaxInjectTimeMinimum;
		public CollisionEnergies HcdEnergies { get; set; }
		public int DefaultChargeState { get; set; }
		public SpectrumDataType SpectrumDataType { get; set; }

		public IList<INode> Children { get; } = new List<INode>();
		public IList<INode> CompoundChildren { get; } = new List<INode>();
		public IImageManager ImageManager { get; set; }

		public virtual IPrometheusActionView CoreView => null;
		protected internal virtual bool InheritParentsMasterId => true;
		protected internal virtual string XmlName => GetType().Name;
		public virtual string PublicName => GetType().Name;
		public virtual string Get(DescriptionType description) { return PublicName; }
		protected internal abstract PrometheusAction CreateNewInstance();

		/// <summary>Sets the defaults of a new experiment from the instrument values.</summary>
		public virtual void New()
		{
			InstrumentValues values = InstrumentValues;
			Runtime.Set(new Range(0, values.MethodTimeMaximum));
			MassRange.Set(new Range(values.MassRangeDefaultMinimum, values.MassRangeDefaultMaximum));
			Polarity = InstrumentPolarity.Positive;
			SourceEnergy = 0;
			Microscans = 1;
			Resolution = values.HasD20 ? values.ResolutionD20Default : values.ResolutionDefault;
			AgcTarget = values.AgcTargets[0].Value;
			MaxInjectTime = 100;
			HcdEnergies = new CollisionEnergies(values, new[] { values.GetCollisionEnergyDefaultUi(values.CollisionEnergyModeDefault) });
			DefaultChargeState = 2;
			SpectrumDataType = values.SpectrumDataTypeDefault;
		}

		/// <summary>Groups the changes of a block; the stand-in applies each change at once.</summary>
		public IDisposable GetDelayedUpdate() { return new DelayedUpdate(); }

		/// <summary>The stand-in keeps no modified state.</summary>
		public void ResetModified() { }

		public void CopyTo(PrometheusAction o)
		{
			o.DeserializeValues(Toolbox.SerializeToolbox.ToDictionary(SerializeValues()));
		}

		internal List<ISerializationObject> SerializeValues()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return new List<ISerializationObject>
			{
				new SerializationObject("Runtime", Runtime.ToString()),
				new SerializationObject("MassRange", MassRange.ToString()),
				new SerializationObject("IsolationRange", IsolationRange.ToString()),
				new SerializationObject("Polarity", Polarity.ToString()),
				new SerializationObject("SourceEnergy", SourceEnergy.HasValue ? SourceEnergy.Value.ToString(c) : ""),
				new SerializationObject("Microscans", Microscans.ToString(c)),
				new SerializationObject("Resolution", Resolution.ToString(c)),
				new SerializationObject("AgcTarget", AgcTarget.ToString(c)),
				new SerializationObject("MaxInjectTime", MaxInjectTime.ToString(c)),
				new SerializationObject("HcdEnergies", HcdEnergies == null ? "" : HcdEnergies.ToString()),
				new SerializationObject("DefaultChargeState", DefaultChargeState.ToString(c)),
				new SerializationObject("SpectrumDataType", SpectrumDataType.ToString())
			};
		}

		/// <summary>Reads the saved element's Guid and values.</summary>
		public virtual INode Deserialize(XmlNode node)
		{
			Guid = new Guid(node.Attributes["Guid"].Value);
			DeserializeValues(Toolbox.SerializeToolbox.FromXml(node.ChildNodes.Cast<XmlNode>()));
			return this;
		}

		protected virtual void DeserializeValues(ISerializationDictionary values)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			Runtime.Set(Range.Parse(values["Runtime"]));
			MassRange.Set(Range.Parse(values["MassRange"]));
			IsolationRange.Set(Range.Parse(values["IsolationRange"]));
			Polarity = (InstrumentPolarity)Enum.Parse(typeof(InstrumentPolarity), values["Polarity"]);
			SourceEnergy = values["SourceEnergy"] == "" ? (decimal?)null : decimal.Parse(values["SourceEnergy"], c);
			Microscans = int.Parse(values["Microscans"], c);
			Resolution = int.Parse(values["Resolution"], c);
			AgcTarget = int.Parse(values["AgcTarget"], c);
			MaxInjectTime = decimal.Parse(values["MaxInjectTime"], c);
			HcdEnergies = values["HcdEnergies"] == "" ? null : CollisionEnergies.Parse(InstrumentValues, values["HcdEnergies"]);
			DefaultChargeState = int.Parse(values["DefaultChargeState"], c);
			SpectrumDataType = (SpectrumDataType)Enum.Parse(typeof(SpectrumDataType), values["SpectrumDataType"]);
		}

		public void FinishDeserialization() { ResetModified(); }

		public virtual bool CanCollapse() { return false; }
		public virtual bool CanExpand() { return true; }
		public virtual bool CanLinkTo(IAction parentCandidate) { return parentCandidate is ISegment || parentCandidate is ITemplate; }
		public virtual bool Accepts(INode orphan) { return false; }
		public virtual bool AcceptsInCompound(IAction orphan) { return false; }
		public bool HasAttribute<T>() where T : Attribute { return GetType().IsDefined(typeof(T), true); }

		/// <summary>Places the node with its upper left corner at the position given.</summary>
		public virtual void Layout(IPosition upperLeft)
		{
			if (ImageManager == null)
				CreateNewImageManager(new Area(0, 0, 120, 40));
			ImageManager.Area = new Area(upperLeft.X, upperLeft.Y, ImageManager.Area.Width, ImageManager.Area.Height);
		}

		protected virtual void CreateNewImageManager(ISpan size)
		{
			ImageManager = new ImageManager(size);
		}

		/// <summary>Writes the experiment's name in the node.</summary>
		protected virtual void PaintText(Graphics g, IArea inner, decimal scale)
		{
			using (var font = new Font(FontFamily.GenericSansSerif, (float)(8 * scale)))
				g.DrawString(PublicName, font, Brushes.Black, Scaled(inner, scale));
		}

		public virtual void PaintItem(Graphics g, IActivityNode node, Region region, decimal scale)
		{
			g.DrawRectangle(Pens.Black, Rectangle.Round(Scaled(ImageManager.Area, scale)));
			PaintText(g, ImageManager.Area, scale);
		}

		internal static RectangleF Scaled(IArea area, decimal scale)
		{
			return new RectangleF((float)(area.X * scale), (float)(area.Y * scale), (float)(area.Width * scale), (float)(area.Height * scale));
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposeEvenManagedStuff)
		{
			if (disposeEvenManagedStuff)
				ImageManager = null;
		}

		class DelayedUpdate : IDisposable
		{
			public void Dispose() { }
		}
	}

	public interface IPrometheusActionView
	{
		PrometheusAction Node { get; }
		void Inform(Reporter.Reporter reporter);
	}

	/// <summary>The property page of an experiment.</summary>
	public abstract class PrometheusActionView : IPrometheusActionView
	{
		[Browsable(false)]
		public abstract PrometheusAction Node { get; }

		[Browsable(false)]
		public bool HasD20 => Node.InstrumentValues.HasD20;

		/// <summary>Reports the experiment's summary.</summary>
		public virtual void Inform(Reporter.Reporter reporter)
		{
		}
	}

	public interface ICannedExperiment
	{
		Image Image { get; }
		IImageManager ImageManagerForAdapter { get; set; }
		void PaintTextForAdapter(Graphics g, IArea inner, decimal scale);
	}

	/// <summary>Draws an experiment as its image.</summary>
	public class CannedExperimentAdapter
	{
		readonly ICannedExperiment m_experiment;

		public CannedExperimentAdapter(ICannedExperiment experiment)
		{
			m_experiment = experiment;
		}

		/// <summary>Drops the node's size, so that the layout takes the image's.</summary>
		public void PrepareLayout()
		{
			m_experiment.ImageManagerForAdapter = null;
		}

		public void CreateNewImageManager(ISpan size)
		{
			Image image = m_experiment.Image;
			m_experiment.ImageManagerForAdapter = new ImageManager(image == null ? size : new Area(0, 0, image.Width, image.Height));
		}

		public void PaintItem(Graphics g, IActivityNode node, Region region, decimal scale)
		{
			IArea area = m_experiment.ImageManagerForAdapter.Area;
			if (m_experiment.Image != null)
				g.DrawImage(m_experiment.Image, PrometheusAction.Scaled(area, scale));
			m_experiment.PaintTextForAdapter(g, area, scale);
		}
	}
}

namespace Brimerel.MethodEditor.Generic.Reporter
{
	/// <summary>Collects an experiment's summary: each reported property of the view with its display name and value, by group.</summary>
	public class Reporter
	{
		readonly object m_view;
		string m_group = "";

		public Reporter(object view)
		{
			m_view = view;
		}

		/// <summary>"group: display name = value" for each reported property.</summary>
		public IList<string> Lines { get; } = new List<string>();

		public void StackNewGroups(string group) { m_group = group; }
		public void PopStackNewGroups(string group) { m_group = group; }

		public void AddValue(string property, PrometheusElements element)
		{
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties(m_view)[property];
			Lines.Add(m_group + ": " + descriptor.DisplayName + " = " + Convert.ToString(descriptor.GetValue(m_view), CultureInfo.InvariantCulture));
		}

		public void AddValue(string property, PrometheusElements element, decimal minimum, decimal maximum)
		{
			AddValue(property, element);
		}
	}
}

namespace Brimerel.Prometheus
{
	/// <summary>The host's experiment images. The art is missing: each read gives a new blank placeholder.</summary>
	public static class Resources
	{
		public static Image MethodNativeFullMs => Placeholder();
		public static Image MethodNativeAif => Placeholder();

		static Image Placeholder()
		{
			var image = new Bitmap(64, 32);
			using (Graphics g = Graphics.FromImage(image))
				g.Clear(Color.LightGray);
			return image;
		}
	}
}

namespace Brimerel.MethodEditor.Exactive
{
	/// <summary>An Exactive experiment of the host, reduced to its names.</summary>
	public abstract class ExactiveExperiment : Generic.PrometheusAction
	{
		readonly string m_xmlName, m_publicName;

		protected ExactiveExperiment(IToolbox toolbox, Generic.InstrumentValues instrumentValues, string xmlName, string publicName)
			: base(toolbox, instrumentValues)
		{
			m_xmlName = xmlName;
			m_publicName = publicName;
		}

		protected internal override string XmlName => m_xmlName;
		public override string PublicName => m_publicName;
	}
}

namespace Brimerel.MethodEditor.Exactive.FS
{
	public abstract class PlainFullscan : ExactiveExperiment
	{
		protected PlainFullscan(IToolbox toolbox, Generic.InstrumentValues instrumentValues) : base(toolbox, instrumentValues, "Fullscan", "Full MS") { }
	}
}

namespace Brimerel.MethodEditor.Exactive.AIF
{
	public abstract class PlainAif : ExactiveExperiment
	{
		protected PlainAif(IToolbox toolbox, Generic.InstrumentValues instrumentValues) : base(toolbox, instrumentValues, "Aif", "AIF") { }
	}
}

namespace Brimerel.MethodEditor.Exactive.FS_AIF
{
	public abstract class FsAifFullscan : ExactiveExperiment
	{
		protected FsAifFullscan(IToolbox toolbox, Generic.InstrumentValues instrumentValues) : base(toolbox, instrumentValues, "FsAif", "NG-DIA") { }
	}

	public abstract class FsAifFragmentation : ExactiveExperiment
	{
		protected FsAifFragmentation(IToolbox toolbox, Generic.InstrumentValues instrumentValues)
			: base(toolbox, instrumentValues, "FsAifFragmentation", "NG-DIA fragmentation") { }
	}
}

namespace Brimerel.MethodEditor.Exactive.TopN
{
	public abstract class TopN_Fullscan : ExactiveExperiment
	{
		protected TopN_Fullscan(IToolbox toolbox, Generic.InstrumentValues instrumentValues) : base(toolbox, instrumentValues, "TopN", "TopN") { }
	}

	public abstract class TopN_MsMs : ExactiveExperiment
	{
		protected TopN_MsMs(IToolbox toolbox, Generic.InstrumentValues instrumentValues) : base(toolbox, instrumentValues, "TopN_MsMs", "TopN MS²") { }
	}
}
