using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace TradePlanner.Core.Tests
{
    /// <summary>
    /// A do-nothing implementation of an interface the host normally hands in (data source, price
    /// provider): every call returns the default of its result type.
    /// </summary>
    public class Fake<T> : RealProxy
    {
        private Fake() : base(typeof(T)) { }

        public static T Create()
        {
            return (T)new Fake<T>().GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            System.Type result = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            object value = call.MethodName == "ToString" ? typeof(T).Name : result.IsValueType && result != typeof(void) ? Activator.CreateInstance(result) : null;
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}
