/*
 * Hands the method editor its factory providers. Get returns a one-item list holding a new
 * Factories instance, and that instance's MethodEditorFactories list holds a single NativeFactory.
 */
using System.Collections.Generic;
using Brimerel.MethodEditor.Link.Management;

namespace Brimerel.MethodEditor.ExactiveNative
{
    public class Factories : IFactoryProvider
    {
        private Factories()
        {
        }

        public static List<IFactoryProvider> Get()
        {
            return new List<IFactoryProvider>(new IFactoryProvider[]
                                                   {
                                                     new Factories()
                                                   });
        }

        #region IFactoryProvider Members

        /// <summary>
        /// Each read builds a new list and a new NativeFactory, so that factory's Toolbox stays
        /// unset until the caller assigns one.
        /// </summary>
        public IList<IFactory> MethodEditorFactories
        {
            get
            {
                return new List<IFactory>(new IFactory[]
                                               {
                                                 new NativeFactory()
                                               });
            }
        }
        #endregion
    }
}
