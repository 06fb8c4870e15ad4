using Brimerel.MethodEditor.Generic;
namespace Brimerel.MethodEditor.ExactiveNative.Editors
	{
	/// <summary>
	/// Control for editing a set of charge states.
	/// </summary>
	public class ChargeSetEditor : Brimerel.MethodEditor.Generic.Editors.ChargeSetEditor
		{
		/// <summary>
		/// Initializes a new instance of the ChargeSetEditor class.
		/// </summary>
		public ChargeSetEditor()
			{
			// Gives the generic editor the shared native instrument values, so it uses this
			// instrument's limits.
			InstrumentValues = NativeValues.Singleton;
			}
		}
	}
