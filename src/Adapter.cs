/*
 * Exposes framework services to the generated app core through five adapter objects (constants,
 * static properties, static methods, singletons and factory methods), each created once per
 * Adapter and returned by its matching property. It also forwards calls by name to the framework's
 * ExecuteDynamicService method through reflection, so callers see the framework's own exceptions
 * rather than reflection wrappers.
 */
using System;
using System.Reflection;
using Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework;
using Keysight.DigitalTestApps.Framework.TestSteps;
using Keysight.DigitalTestApps.Framework.TestSteps.Objects;
using Keysight.DigitalTestApps.Framework.TestSteps.Steps;
using Keysight.DigitalTestApps.Framework.Remote;
using Keysight.DigitalTestApps.Framework.AppUtils;
using Keysight.DigitalTestApps.Framework.Basics;
using Keysight.N5467X.GeneratedAppCore;
using Keysight.DigitalTestApps.Support.Infiniium;
using Keysight.N5467X.Basics;
using Keysight.N5467X.FrameworkApi;
using Keysight.N5467X.FrameworkApi.Framework;
using FW = Keysight.DigitalTestApps.Framework.AutomatedTestEngine.Framework.FW;

namespace Keysight.N5467X.FwAdapter3
{
    [Serializable]
    public class Adapter : IFwAdapter, IFw
    {
        private readonly ConstantAdapters mConstantAdapters = new ConstantAdapters();
        private readonly FactoryMethods mFactoryMethods = new FactoryMethods();
        private readonly SingletonAdapters mSingletons = new SingletonAdapters();
        private readonly StaticMethodAdapters mStaticMethodAdapters = new StaticMethodAdapters();
        private readonly StaticPropertyAdapters mStaticPropertyAdapters = new StaticPropertyAdapters();

        public IFwConstants Constants { get { return mConstantAdapters; } }
        public IFwStaticProperties StaticProperties { get { return mStaticPropertyAdapters; } }
        public IFwStaticMethods StaticMethods { get { return mStaticMethodAdapters; } }
        public IFwSingletons Singletons { get { return mSingletons; } }
        public IFwFactoryMethods FactoryMethods { get { return mFactoryMethods; } }
        public string UdaStepNamespace
        {
            get
            {
                // The namespace is read from a step type, so the value follows UdaAbortStep if
                // that type moves namespace.
                return typeof(Steps.UdaAbortStep).Namespace;
            }
        }

        internal static object[] ExecuteDynamicFwCall(string propertyOrMethodName)
        {
            // Passes an empty array so the service always receives an argument array, never null.
            return ExecuteDynamicFwCall(propertyOrMethodName, new object[0]);
        }

        internal static object[] ExecuteDynamicFwCall(string propertyOrMethodName, params object[] args)
        {
            // The service takes two parameters, a name and an argument array, so args is packed as
            // one element rather than spread.
            object[] invokeArgs = {propertyOrMethodName, args};

            try
            {
                // The target is null because the method is static; a result that is not an
                // object[] comes back as null.
                return FwDynamicServiceExecutor.Invoke(null, invokeArgs) as object[];
            }
            catch (TargetInvocationException x)
            {
                // Rethrowing the inner exception gives callers the service's own exception type;
                // its stack trace restarts from this line.
                throw x.InnerException;
            }
        }
        
        private static MethodInfo FwDynamicServiceExecutor
        {
            get
            {
                // The method is looked up again on every access; GetMethod by name finds only a
                // public method.
                var result = typeof (FW).GetMethod("ExecuteDynamicService");

                if (result == null)
                    throw new NotImplementedException("ExecuteDynamicService");

                return result;
            }
        }
    }
}
