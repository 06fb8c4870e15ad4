// Stand-in for the Brimerel Method Editor host (not the real editor): units and the property editors that
// the ExactiveNative plug-in's editors derive from. The UI type editors open no control: nothing here needs
// WinForms or a display.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;

namespace Brimerel.MethodEditor.Generic
{
	public interface IUnit
	{
		string Name { get; }
		/// <summary>The value of one of this unit in the first unit.</summary>
		decimal Factor { get; }
	}

	public class Unit : IUnit
	{
		Unit(string name, decimal factor)
		{
			Name = name;
			Factor = factor;
		}

		public string Name { get; }
		public decimal Factor { get; }

		/// <summary>Units separated by ';', each "name" or "name=factor" ("ms;s=1000"); an empty name allows a bare number.</summary>
		public static IList<IUnit> ParseUnits(string units)
		{
			return units.Split(';').Select(u => u.Split('='))
				.Select(u => (IUnit)new Unit(u[0].Trim(), u.Length > 1 ? decimal.Parse(u[1], CultureInfo.InvariantCulture) : 1)).ToList();
		}

		/// <summary>A number written with one of the units, in the first unit.</summary>
		internal static decimal Parse(string text, IList<IUnit> units)
		{
			text = text.Trim();
			foreach (IUnit unit in units.OrderByDescending(u => u.Name.Length))
			{
				decimal number;
				if (text.EndsWith(unit.Name, StringComparison.Ordinal)
					&& decimal.TryParse(text.Substring(0, text.Length - unit.Name.Length), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
					return number * unit.Factor;
			}
			throw new FormatException("'" + text + "' is not a number in " + string.Join(" or ", units.Select(u => u.Name == "" ? "no unit" : u.Name)) + ".");
		}
	}
}

namespace Brimerel.MethodEditor.Generic.Editors
{
	/// <summary>Converts text such as "20, 35, 50 eV" to collision energies and back, within its settings.</summary>
	public class CollisionEnergyConverter : TextConverter<CollisionEnergies>
	{
		public int FractionalDigits { get; set; }
		public decimal Minimum { get; set; }
		public decimal Maximum { get; set; }
		public int CountMinimum { get; set; }
		public int CountMaximum { get; set; }
		public CollisionEnergyMode DefaultEnergyType { get; set; }
		protected virtual IList<IUnit> Units => Unit.ParseUnits("");

		/// <summary>The type of a new energy: the default mode's.</summary>
		protected CollisionEnergyMode CalculateDefaultEnergyType(CollisionEnergyMode mode, CollisionEnergyMode defaultMode)
		{
			return defaultMode;
		}

		protected override CollisionEnergies Parse(string text)
		{
			string[] parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < CountMinimum || parts.Length > CountMaximum)
				throw new ArgumentException("From " + CountMinimum + " to " + CountMaximum + " collision energies are allowed.", nameof(text));
			var energies = new decimal[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				energies[i] = Math.Round(Unit.Parse(parts[i], Units), FractionalDigits);
				if (energies[i] < Minimum || energies[i] > Maximum)
					throw new ArgumentOutOfRangeException(nameof(text), energies[i], "Collision energies from " + Minimum + " to " + Maximum + " are allowed.");
			}
			return new CollisionEnergies(null, energies);
		}

		protected override string Format(CollisionEnergies energies)
		{
			IUnit unit = Units.FirstOrDefault(u => u.Name != "");
			return unit == null ? energies.ToString() : energies + " " + unit.Name;
		}
	}

	/// <summary>Converts a set of charge states such as "1, 2, 3" (ascending, each once) and back.</summary>
	public class ChargeSetConverter : TextConverter<int[]>
	{
		public InstrumentValues InstrumentValues { get; set; }

		protected override int[] Parse(string text)
		{
			int[] charges = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(c => int.Parse(c, CultureInfo.InvariantCulture)).Distinct().OrderBy(c => c).ToArray();
			if (charges.Any(c => c < 1))
				throw new ArgumentOutOfRangeException(nameof(text), text, "Charge states start at 1.");
			return charges;
		}

		protected override string Format(int[] charges)
		{
			return string.Join(", ", charges);
		}
	}

	/// <summary>Converts between text and values of T; other conversions are the TypeConverter's.</summary>
	public abstract class TextConverter<T> : TypeConverter where T : class
	{
		protected abstract T Parse(string text);
		protected abstract string Format(T value);

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var text = value as string;
			return text == null ? base.ConvertFrom(context, culture, value) : Parse(text);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			var typed = value as T;
			return destinationType != typeof(string) || typed == null ? base.ConvertTo(context, culture, value, destinationType) : Format(typed);
		}
	}

	public class ChargeSetEditor : UITypeEditor
	{
		public InstrumentValues InstrumentValues { get; set; }
	}

	public class CollisionEnergyEditor : UITypeEditor
	{
	}
}
