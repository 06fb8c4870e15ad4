/*
 * Supplies the ExactiveNative tool list to the method editor. GetNodes reads the toolbox's
 * instrument values, which must be NativeValues, and builds new experiment instances for every
 * entry. The standard full-scan, AIF, NG-DIA and TopN tools run on the shared PrometheusValues,
 * while the EMR full-scan and AIF tools run on the NativeValues itself. Two-scan workflows are
 * built by linking a full scan to its follow-up scan through the toolbox. Toolbox must be set
 * before GetNodes is called, and its setter also passes the toolbox to the instrument values.
 */
using System.Collections.Generic;
using Brimerel.MethodEditor.ExactiveNative.AIF;
using Brimerel.MethodEditor.ExactiveNative.Exactive.FS_AIF;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.ExactiveNative.Exactive.FS;
using Brimerel.MethodEditor.ExactiveNative.Exactive.TopN;
using Brimerel.MethodEditor.ExactiveNative.Exactive.AIF;

namespace Brimerel.MethodEditor.ExactiveNative
{
    internal class NativeFactory : IFactory
    {
        private IToolbox m_toolbox;
        public string Name
        {
            get { return "ExactiveNative"; }
        }

        public IList<INodeInfo> GetNodes()
        {
            // The cast throws InvalidCastException if the toolbox holds any other InstrumentValues
            // type.
            var nativeValues = (NativeValues)Toolbox.InstrumentValues;

            // Each experiment appears as a hidden entry. Where it is offered to the user, a second
            // new instance appears in a ToolTemplate under "General" or "EMR". Each workflow adds
            // one template whose root is its linked full scan.
            return new List<INodeInfo>
            {
                // Fullscan (UI-hidden)
                new HiddenTool(new Exactive.FS.PlainFullscan(Toolbox, nativeValues.PrometheusValues)),
                // Fullscan
                new ToolTemplate(new Exactive.FS.PlainFullscan(Toolbox, nativeValues.PrometheusValues), "General"),
                
                // AIF (UI-hidden)
                new HiddenTool(new Exactive.AIF.PlainAif(Toolbox, nativeValues.PrometheusValues)),
                // AIF
                new ToolTemplate(new Exactive.AIF.PlainAif(Toolbox, nativeValues.PrometheusValues), "General"),

                // NG-DIA (UI-hidden)
                new HiddenTool(new FsAifFullscan(Toolbox, nativeValues.PrometheusValues)),
                new HiddenTool(new FsAifFragmentation(Toolbox, nativeValues.PrometheusValues)),

                // NG-DIA
                ConstructNgdiaWorkflow(Toolbox, nativeValues.PrometheusValues),

                // TopN (UI-hidden)
                new HiddenTool(new TopN_Fullscan2(Toolbox, nativeValues.PrometheusValues)),
                new HiddenTool(new TopN_MsMs2(Toolbox, nativeValues.PrometheusValues)),
                new HiddenTool(new TopN_Fullscan(Toolbox, nativeValues.PrometheusValues)),
                new HiddenTool(new TopN_MsMs(Toolbox, nativeValues.PrometheusValues)),

                ConstructTopNWorkflow(Toolbox, nativeValues.PrometheusValues),

                // EMR Fullscan
                new HiddenTool(new FS.PlainFullscan(Toolbox, nativeValues)),
                new ToolTemplate(new FS.PlainFullscan(Toolbox, nativeValues), "EMR"),
                // EMR AIF
                new HiddenTool(new AIF.PlainAif(Toolbox, nativeValues)),
                new ToolTemplate(new AIF.PlainAif(Toolbox, nativeValues), "EMR"),
            };
        }

        /// <summary>
        /// builds the NG-DIA Tool
        /// </summary>
        private ToolTemplate ConstructNgdiaWorkflow(IToolbox toolbox, Brimerel.MethodEditor.Exactive.PrometheusValues prometheusValues)
        {
            // The two scans are linked before the template is built, so the template's root full
            // scan is already linked to the fragmentation scan.
            var fullscan = new FsAifFullscan(toolbox, prometheusValues);
            var fragmentation = new FsAifFragmentation(toolbox, prometheusValues);

            toolbox.EstablishLink(fullscan, fragmentation);

            return new ToolTemplate(fullscan, "General");
        }

        /// <summary>
        /// builds the Top N Tool
        /// </summary>
        private ToolTemplate ConstructTopNWorkflow(IToolbox toolbox, Brimerel.MethodEditor.Exactive.PrometheusValues prometheusValues)
        {
            // Same pattern as the NG-DIA workflow, with TopN_MsMs as the scan that follows the
            // full scan.
            var fullscan = new TopN_Fullscan(toolbox, prometheusValues);
            var msMs = new TopN_MsMs(toolbox, prometheusValues);

            toolbox.EstablishLink(fullscan, msMs);

            return new ToolTemplate(fullscan, "General");
        }

        public IToolbox Toolbox
        {
            get { return m_toolbox; }
            set
            {
                m_toolbox = value;
                // A null toolbox is stored without touching the instrument values. Otherwise the
                // instrument values get a reference back to the same toolbox, and NativeValues
                // passes it on to its PrometheusValues.
                if (Toolbox != null)
                {
                    Toolbox.InstrumentValues.Toolbox = Toolbox;
                }
            }
        }
    }
}
