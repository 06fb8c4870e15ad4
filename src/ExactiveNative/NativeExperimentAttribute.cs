/*
 * Marker attribute that carries no data. It declares no AttributeUsage, so the language defaults
 * apply: any target, one use per element, and it is inherited.
 */
using System;
using Brimerel.MethodEditor.Exactive;
using Brimerel.MethodEditor.Generic;
using Brimerel.MethodEditor.Link;
using Brimerel.MethodEditor.ExactiveNative.Exactive.FS;
using Brimerel.MethodEditor.ExactiveNative.Exactive.AIF;
using Brimerel.MethodEditor.ExactiveNative.Exactive.FS_AIF;
using Brimerel.MethodEditor.ExactiveNative.Exactive.TopN;
using Brimerel.MethodEditor.Link.Management;
using Brimerel.MethodEditor.Link.Toolbox;
using Brimerel.MethodEditor.ExactiveNative.FS;
using Brimerel.MethodEditor.ExactiveNative.AIF;

namespace Brimerel.MethodEditor.ExactiveNative
{
    public class NativeExperimentAttribute : Attribute
    {
        public NativeExperimentAttribute()
        {
        }
    }
}
