/*
 * Builds EMR experiments the way the editor does, from a fresh toolbox and the tool found by its
 * public name, then drives them through what the editor touches: the view's browsable property
 * descriptors, the Reporter, the toolbox's save and load, and Layout with PaintItem. Assertions
 * read the experiment itself after each write to the view, so a write that misses the experiment
 * fails. Most theories run once per tool, so Full MS and AIF are held to the same defaults, limits
 * and round trips.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Reporter;
using Brimerel.MethodEditor.Link.Data;
using Brimerel.MethodEditor.Link.Toolbox;
using Xunit;

namespace ExactiveNative.Tests
{
	/// <summary>The EMR experiments as the editor uses them: made from their tools, edited, summarised, saved, loaded, drawn.</summary>
	public class ExperimentTests
	{
		/// <summary>
		/// The names contain an en dash, not a hyphen. Host.Tool matches them exactly against
		/// PublicName, so a hyphen would find no tool.
		/// </summary>
		const string FullMs = "EMR – Full MS", Aif = "EMR – AIF";

		/// <summary>
		/// Each call loads a new toolbox, so hasD20 only shapes that toolbox's
		/// InstrumentProperties, and no two experiments made here share one.
		/// </summary>
		static PrometheusAction New(string tool, bool hasD20 = false)
		{
			MethodToolbox toolbox = Host.Load(hasD20);
			return toolbox.Create(toolbox.Tool(tool));
		}

		/// <summary>
		/// Only properties marked BrowsableAttribute.Yes are kept, which is what a property grid
		/// shows. Looking up a hidden member by name gives null rather than a descriptor.
		/// </summary>
		static PropertyDescriptorCollection Page(PrometheusAction experiment)
		{
			return TypeDescriptor.GetProperties(experiment.CoreView, new Attribute[] { BrowsableAttribute.Yes });
		}

		/// <summary>
		/// The default resolution must follow the D20 flag: 17500 without it, 120000 with it. Every
		/// other default stays the same. MaxInjectTime is expected to be -1, the auto value, while
		/// PrometheusAction.New sets 100. The isolation range must equal the mass range.
		/// </summary>
		[Theory]
		[InlineData(FullMs, false, 17500)]
		[InlineData(Aif, false, 17500)]
		[InlineData(FullMs, true, 120000)]
		[InlineData(Aif, true, 120000)]
		public void NewExperimentTakesTheNativeDefaults(string tool, bool hasD20, int resolution)
		{
			PrometheusAction experiment = New(tool, hasD20);

			Assert.Equal(1000000, experiment.AgcTarget);
			Assert.Equal(-1, experiment.MaxInjectTime);
			Assert.Equal(resolution, experiment.Resolution);
			Assert.Equal("350-10000", experiment.MassRange.ToString());
			Assert.Equal("350-10000", experiment.IsolationRange.ToString());
			// Only AIF is held to charge state 1. The Full MS default charge state is not checked.
			if (tool == Aif)
				Assert.Equal(1, experiment.DefaultChargeState);
		}

		[Theory]
		[InlineData(FullMs)]
		[InlineData(Aif)]
		public void PropertyPageReadsAndWritesTheExperiment(string tool)
		{
			PrometheusAction experiment = New(tool);
			object view = experiment.CoreView;
			PropertyDescriptorCollection page = Page(experiment);

			page["Polarity"].SetValue(view, InstrumentPolarity.Negative);
			page["SourceEnergy"].SetValue(view, 20m);
			page["Microscans"].SetValue(view, 3);
			// Resolution is written as a decimal on the page but is read back from the experiment
			// as the int 70000.
			page["Resolution"].SetValue(view, 70000m);
			page["AgcTarget"].SetValue(view, 3000000);
			page["MaxInjectTime"].SetValue(view, 100m);
			page["SpectrumDataType"].SetValue(view, SpectrumDataType.Centroid);
			// A range is not set from a bare Range. The view's current IUiRange value builds the
			// new one with CreateFrom, which is where the scan-range limits are enforced.
			page["TimeRange"].SetValue(view, ((IUiRange)page["TimeRange"].GetValue(view)).CreateFrom(new Range(1, 5)));
			page["MassRange"].SetValue(view, ((IUiRange)page["MassRange"].GetValue(view)).CreateFrom(new Range(500, 15000)));

			Assert.Equal(InstrumentPolarity.Negative, experiment.Polarity);
			Assert.Equal(20m, experiment.SourceEnergy);
			Assert.Equal(3, experiment.Microscans);
			Assert.Equal(70000, experiment.Resolution);
			Assert.Equal(70000m, page["ResolutionD20"].GetValue(view));
			Assert.Equal(3000000, experiment.AgcTarget);
			Assert.Equal(100m, experiment.MaxInjectTime);
			Assert.Equal(SpectrumDataType.Centroid, experiment.SpectrumDataType);
			Assert.Equal("1-5", experiment.Runtime.ToString());
			Assert.Equal("500-15000", experiment.MassRange.ToString());
			Assert.Equal("500-15000", experiment.IsolationRange.ToString());
			Assert.Equal("500-15000", page["MassRange"].GetValue(view).ToString());

			// ResolutionD20 mirrors Resolution both ways: 70000 written to Resolution shows in
			// ResolutionD20, and 120000 written to ResolutionD20 shows in Resolution.
			page["ResolutionD20"].SetValue(view, 120000m);
			Assert.Equal(120000m, page["Resolution"].GetValue(view));
		}

		/// <summary>
		/// The TypeConverter editor of HcdEnergyAif must be the plug-in's converter. The text keeps
		/// its " eV" unit on the way back, while Energies holds only the numbers.
		/// </summary>
		[Fact]
		public void AifCollisionEnergiesGoThroughTheNativeConverter()
		{
			PrometheusAction experiment = New(Aif);
			PropertyDescriptor energies = Page(experiment)["HcdEnergyAif"];
			var converter = Assert.IsType<Brimerel.MethodEditor.ExactiveNative.Editors.CollisionEnergyConverter>(energies.GetEditor(typeof(TypeConverter)));

			energies.SetValue(experiment.CoreView, converter.ConvertFrom("20, 35.5, 50 eV"));

			Assert.Equal(new[] { 20m, 35.5m, 50m }, experiment.HcdEnergies.Energies);
			Assert.Equal("20, 35.5, 50 eV", converter.ConvertToString(energies.GetValue(experiment.CoreView)));
		}

		/// <summary>
		/// Lines are joined with "|". The three General lines come first, then the tool's own
		/// group. Only AIF adds a CE line, between Maximum IT and Scan range. Maximum IT reads 0
		/// although -1 is stored, as MaximumItAutoShowsAsTheMinimum expects.
		/// </summary>
		[Theory]
		[InlineData(FullMs, "Full MS", "")]
		[InlineData(Aif, "AIF", "AIF: CE / stepped CE = 10|")]
		public void SummaryReportsTheViewsProperties(string tool, string group, string energies)
		{
			PrometheusAction experiment = New(tool);
			var reporter = new Reporter(experiment.CoreView);

			experiment.CoreView.Inform(reporter);

			string expected = "General: Runtime = 0-1000|General: Polarity = Positive|General: In-source CID = 0|" +
				group + ": Microscans = 1|" + group + ": Resolution = 17500|" + group + ": AGC target = 1000000|" + group + ": Maximum IT = 0|" +
				energies + group + ": Scan range = 350-10000|" + group + ": Spectrum data type = Profile";
			Assert.Equal(expected, string.Join("|", reporter.Lines));
		}

		/// <summary>
		/// The values are changed from the defaults, so the check cannot pass on defaults alone.
		/// Saving the loaded experiment again must give the same XML, which compares every saved
		/// value in one step.
		/// </summary>
		[Theory]
		[InlineData(FullMs, "Fullscan.2")]
		[InlineData(Aif, "Aif.2")]
		public void SavedExperimentLoadsBackThroughTheToolbox(string tool, string xmlName)
		{
			MethodToolbox toolbox = Host.Load();
			PrometheusAction experiment = toolbox.Create(toolbox.Tool(tool));
			experiment.Resolution = 70000;
			experiment.MassRange.Set(new Range(400, 12000));
			experiment.SourceEnergy = 35;
			experiment.MaxInjectTime = 50;

			XmlElement saved = toolbox.Save(experiment, new XmlDocument());
			var loaded = (PrometheusAction)toolbox.Load(saved);

			Assert.Equal(xmlName, saved.Name);
			Assert.IsType(experiment.GetType(), loaded);
			Assert.Equal(experiment.Guid, loaded.Guid);
			Assert.Equal(saved.OuterXml, toolbox.Save(loaded, new XmlDocument()).OuterXml);
		}

		/// <summary>
		/// Draws at 10,10 at scale 1. For an image W wide, x runs from 12 to W+7, two pixels inside
		/// each edge of the drawn area 10 to W+9. A border or text painted over the image would
		/// change those pixels. Pixel 5,5 lies outside the image and must stay white.
		/// </summary>
		[Theory]
		[InlineData(FullMs)]
		[InlineData(Aif)]
		public void ExperimentIsDrawnAsItsImageWithoutText(string tool)
		{
			PrometheusAction experiment = New(tool);
			Image image = ((ICannedExperiment)experiment).Image;
			int placeholder = ((Bitmap)image).GetPixel(0, 0).ToArgb();

			experiment.Layout(new Area(10, 10, 0, 0));
			using (var canvas = new Bitmap(100, 60))
			{
				using (Graphics g = Graphics.FromImage(canvas))
				{
					g.Clear(Color.White);
					experiment.PaintItem(g, null, null, 1);
				}
				// The node must take the image's width, as
				// CannedExperimentAdapter.CreateNewImageManager does, rather than the 120 by 40
				// fallback in PrometheusAction.Layout.
				Assert.Equal(image.Width, experiment.ImageManager.Area.Width);
				for (int x = 12; x < 8 + image.Width; x++)
					for (int y = 12; y < 8 + image.Height; y++)
						Assert.Equal(placeholder, canvas.GetPixel(x, y).ToArgb());
				Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(5, 5).ToArgb());
			}

			// After Dispose, the experiment gives no image, and the image read before is disposed.
			// System.Drawing throws ArgumentException when Width is read on a disposed image.
			experiment.Dispose();
			Assert.Null(((ICannedExperiment)experiment).Image);
			Assert.ThrowsAny<ArgumentException>(() => image.Width);
		}

		/// <summary>
		/// The two tools map DescriptionType in opposite ways. Full MS gives its long text for
		/// Short and Long and its name for Title. AIF gives its name for Short and its long text
		/// for Title and Description. AIF keeps SourceEnergy in Relevant but leaves it out of
		/// Check.
		/// </summary>
		[Fact]
		public void NamesDescriptionsAndCheckedElements()
		{
			PrometheusAction fullMs = New(FullMs), aif = New(Aif);

			Assert.Equal(FullMs, fullMs.PublicName);
			Assert.Equal("Full MS scan with Extended Mass Range", fullMs.Get(DescriptionType.Short));
			Assert.Equal("Full MS scan with Extended Mass Range", fullMs.Get(DescriptionType.Long));
			Assert.Equal(FullMs, fullMs.Get(DescriptionType.Title));
			Assert.Equal(PrometheusElements.Resolution | PrometheusElements.AgcTarget | PrometheusElements.MaxInjectTime | PrometheusElements.MassRange
				| PrometheusElements.Runtime | PrometheusElements.Polarity | PrometheusElements.IsolationRange | PrometheusElements.Microscans
				| PrometheusElements.SpectrumDataType, fullMs.Check);

			Assert.Equal(Aif, aif.PublicName);
			Assert.Equal("All Ion Fragmentation scan with Extended Mass Range", aif.Get(DescriptionType.Title));
			Assert.Equal("All Ion Fragmentation scan with Extended Mass Range", aif.Get(DescriptionType.Description));
			Assert.Equal(Aif, aif.Get(DescriptionType.Short));
			Assert.Equal(aif.Relevant & ~PrometheusElements.SourceEnergy, aif.Check);
			Assert.True((aif.Relevant & PrometheusElements.SourceEnergy) != 0);
		}

		/// <summary>
		/// Writing 0 on the page stores -1, the auto value, and still shows 0. Any other value,
		/// such as 50, is stored and shown as it is.
		/// </summary>
		[Theory]
		[InlineData(FullMs, 0, -1)]
		[InlineData(Aif, 0, -1)]
		[InlineData(FullMs, 50, 50)]
		[InlineData(Aif, 50, 50)]
		public void MaximumItAutoShowsAsTheMinimum(string tool, int shown, int stored)
		{
			PrometheusAction experiment = New(tool);
			PropertyDescriptor maximumIt = Page(experiment)["MaxInjectTime"];

			maximumIt.SetValue(experiment.CoreView, (decimal)shown);

			Assert.Equal(stored, experiment.MaxInjectTime);
			Assert.Equal((decimal)shown, maximumIt.GetValue(experiment.CoreView));
		}

		/// <summary>
		/// Worked limits: a low end of 349 is refused and 350 is accepted. A high end of 20001 is
		/// refused. 19951–20000 is refused but 19950–20000 is accepted. A span of 49 (1000–1049) is
		/// refused and a span of 50 (350–400) is accepted.
		/// </summary>
		[Theory]
		[InlineData(FullMs, 349, 10000, false)]
		[InlineData(FullMs, 19951, 20000, false)]
		[InlineData(FullMs, 350, 20001, false)]
		[InlineData(FullMs, 1000, 1049, false)]
		[InlineData(FullMs, 19950, 20000, true)]
		[InlineData(FullMs, 350, 400, true)]
		[InlineData(Aif, 349, 10000, false)]
		[InlineData(Aif, 19951, 20000, false)]
		[InlineData(Aif, 350, 20001, false)]
		[InlineData(Aif, 1000, 1049, false)]
		[InlineData(Aif, 19950, 20000, true)]
		[InlineData(Aif, 350, 400, true)]
		public void ScanRangeKeepsToTheNativeLimits(string tool, int low, int high, bool accepted)
		{
			PrometheusAction experiment = New(tool);
			var scanRange = (IUiRange)Page(experiment)["MassRange"].GetValue(experiment.CoreView);

			Exception refused = Record.Exception(() => scanRange.CreateFrom(new Range(low, high)));

			Assert.Equal(accepted, refused == null);
		}

		/// <summary>
		/// The out-of-range value is set on the experiment directly, bypassing the page. Only the
		/// save and load path can bring it into the range 0 to 200. 250 comes back as 200 and -5 as
		/// 0, while null must come back as null.
		/// </summary>
		[Theory]
		[InlineData(FullMs, "250", "200")]
		[InlineData(Aif, "250", "200")]
		[InlineData(FullMs, "-5", "0")]
		[InlineData(Aif, "-5", "0")]
		[InlineData(FullMs, null, null)]
		[InlineData(Aif, null, null)]
		public void LoadingClipsTheInSourceCid(string tool, string saved, string loaded)
		{
			MethodToolbox toolbox = Host.Load();
			PrometheusAction experiment = toolbox.Create(toolbox.Tool(tool));
			experiment.SourceEnergy = saved == null ? (decimal?)null : decimal.Parse(saved);

			var back = (PrometheusAction)toolbox.Load(toolbox.Save(experiment, new XmlDocument()));

			Assert.Equal(loaded == null ? (decimal?)null : decimal.Parse(loaded), back.SourceEnergy);
		}
	}
}
