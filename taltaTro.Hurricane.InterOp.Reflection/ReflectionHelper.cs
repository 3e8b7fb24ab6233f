namespace taltaTro.Hurricane.InterOp.Reflection {
    using System;
    using System.Reflection;

    /// <summary>
    /// Calls methods by name on objects whose type is known only at run time.
    /// </summary>
    public static class ReflectionHelper {
        public class InvokationResult {
            public bool ExceptionOccurred { get; internal set; }
            public object ReturnedObject { get; internal set; }
        }

        /// <summary>
        /// Invokes the public instance method that fits the name and the arguments. Any failure, a
        /// missing method or one that throws, gives ExceptionOccurred instead of an exception.
        /// </summary>
        public static InvokationResult TryInvokeMethod(this object instance, string methodName, params object[] parameters) {
            try {
                object returnedObject = instance.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, instance, parameters);
                return new InvokationResult { ReturnedObject = returnedObject };
            }
            catch (Exception) {
                return new InvokationResult { ExceptionOccurred = true };
            }
        }
    }
}
