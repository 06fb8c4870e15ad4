/*
 * Base action that stores a maximum inject time equal to the minimum as -1 and shows it as the
 * minimum again.
 */
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;

namespace Brimerel.MethodEditor.ExactiveNative
{
    internal abstract class NativeAction : PrometheusAction
    {
        internal NativeAction(IToolbox toolbox, InstrumentValues instrumentValues) :
            base(toolbox, instrumentValues)
        {
        }

        public virtual decimal MaxInjectTimeAutoGui
        {
            // Example: a stored -1 reads here as MaxInjectTimeMinimum. This setter writes the
            // value directly, without that mapping.
            get { return (MaxInjectTime == decimal.MinusOne) ? MaxInjectTimeMinimum : MaxInjectTime; }
            set { MaxInjectTime = value; }
        }

        public virtual decimal MaxInjectTimeAuto
        {
            get { return base.MaxInjectTime; }
            // Writing the minimum stores -1; any other value is stored unchanged.
            set { base.MaxInjectTime = (value == MaxInjectTimeMinimum) ? decimal.MinusOne : value; }
        }
    }
}
