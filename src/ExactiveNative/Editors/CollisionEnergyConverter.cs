using System.Collections.Generic;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Generic.Editors;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Toolbox.Serialization;
namespace Brimerel.MethodEditor.ExactiveNative.Editors
	{
	/// <summary>
	/// Used to display the collisional energy in the Exactive method editor
	/// along with the energy mode and allows parsing from strings,
	/// with the highest and lowest collision energy
	/// and number of steps, if applicable
	/// </summary>
	public class CollisionEnergyConverter : Generic.Editors.CollisionEnergyConverter
		{
		/// <summary>
		/// Units are parsed once per converter instance and are returned by Units.
		/// </summary>
		IList<IUnit> m_units = Brimerel.MethodEditor.Generic.Unit.ParseUnits(";eV");
		/// <summary>
		/// Initializes a new instance of the CollisionEnergyConverter class.
		/// </summary>
		public CollisionEnergyConverter()
			{
			// Energies have one decimal place and lie between 10 and 200, using the NativeValues
			// constants. From 1 to 3 steps are allowed.
			FractionalDigits = 1;
			Minimum = NativeValues.NormalizedCollisionEnergyMinimumConst;
			Maximum = NativeValues.NormalizedCollisionEnergyMaximumConst;
			CountMinimum = 1;
			CountMaximum = 3;
			DefaultEnergyType = CalculateDefaultEnergyType(CollisionEnergyMode.StepWave, CollisionEnergyMode.StepWave);
			}
		/// <inheritdoc />
		protected override IList<IUnit> Units { get { return m_units; } }
		}
	}
