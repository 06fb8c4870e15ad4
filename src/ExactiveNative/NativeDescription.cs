/*
 * Maps property names to help texts. A shared dictionary holds four texts, for collision energy,
 * maximum injection time, scan range and in-source CID. NativeDescriptions.Lookup answers from
 * that dictionary first and falls back to the base descriptions for any other key.
 */
using System.Collections.Generic;
using Brimerel.MethodEditor.Generic;

namespace Brimerel.MethodEditor.ExactiveNative
{
    internal class NativePropertyDescriptions : Dictionary<string, string>
    {
        /// <summary>
        /// Collision energy specific properties
        /// </summary>
        private const string SteppedCE = "Absolute collision energies [eV]. For stepped CE, up to 3 values are selectable.";
        private const string MaximumIT = "Limits the time of accumulating ions per scan event [ms]. The value 'auto' is optimized to maximum scan speed depending on the resolution settings.";
        private const string ScanRange = "Scan range in m/z to be used [50 to 20,000]. Any minimum value from 350.0 to 19,950.0 m/z and any maximum value from 400.0 to 20,000.0 m/z is supported.";
        private const string InSourceCID_EMR = "Specify an optional in-source CID collision energy (eV) [0.0 to 200.0].";

        public NativePropertyDescriptions()
        {
            // The keys must be distinct, because Add throws on a duplicate. Lookups use the
            // default case-sensitive string comparison.
            Add("CE / stepped CE", SteppedCE);
            Add("Maximum IT", MaximumIT);
            Add("Scan range", ScanRange);
            Add("In-source CID", InSourceCID_EMR);
        }
    }

    public class NativeDescriptions : InstrumentDescriptions
    {
        /// <summary>
        /// One static dictionary serves every NativeDescriptions instance.
        /// </summary>
        private static NativePropertyDescriptions m_descriptions = new NativePropertyDescriptions();

        #region IInstrumentDescriptions Members
        /// <summary>
        /// Example: "Scan range" returns the scan-range text from here, while "scan range" or any
        /// unknown key goes to base.Lookup.
        /// </summary>
        public override string Lookup(string key)
        {
            string value;
            if (!m_descriptions.TryGetValue(key, out value))
                return base.Lookup(key);

            return value;
        }
        #endregion
    }
}
