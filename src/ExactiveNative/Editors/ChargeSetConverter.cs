using Brimerel.MethodEditor.Generic;
namespace Brimerel.MethodEditor.ExactiveNative.Editors
	{
	/// <summary>
	/// Converter for a set of charge states.
	/// </summary>
	class ChargeSetConverter : Brimerel.MethodEditor.Generic.Editors.ChargeSetConverter
		{
		/// <summary>
		/// Initializes a new instance of the ChargeSetConverter class.
		/// </summary>
		public ChargeSetConverter()
			{
			// Gives the generic converter the shared native instrument values, so it uses this
			// instrument's limits.
			InstrumentValues = NativeValues.Singleton;
			}
		}
	}
