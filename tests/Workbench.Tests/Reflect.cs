// Reflection helpers: the tests reach the private members through which the program's own forms
// and sheets join their parts (a click handler, the current device, a sheet's field).
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Workbench.Tests
{
    internal static class Reflect
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;

        /// <summary>The value of an instance field of the object's class or of a base class.</summary>
        public static object Field(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Members);
                if (field != null)
                    return field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Calls the instance method of that name, of the object's class or a base class, whose
        /// parameters take the arguments (else the first with as many parameters); an exception
        /// the method throws is rethrown as it is.
        /// </summary>
        public static object Call(object target, string name, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo[] methods = type.GetMethods(Members).Where(m => m.Name == name && m.GetParameters().Length == args.Length).ToArray();
                MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(fits => fits))
                    ?? methods.FirstOrDefault();
                if (method == null)
                    continue;
                try
                {
                    return method.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            throw new MissingMethodException(target.GetType().Name, name);
        }
    }
}
