using System.Reflection;

namespace ReservaCommon.Tests
{
    /// <summary>
    /// A store interface answered by the given handlers, keyed by method name; other calls return
    /// the default value and are recorded in Calls.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        public Dictionary<string, Func<object[], object>> Handlers { get; } = new();
        public List<(string Method, object[] Args)> Calls { get; } = new();

        public static (T Store, Fake<T> Fake) Create()
        {
            T store = DispatchProxy.Create<T, Fake<T>>();
            return (store, (Fake<T>)(object)store);
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add((targetMethod.Name, args));
            if (Handlers.TryGetValue(targetMethod.Name, out var handler))
            {
                return handler(args);
            }
            return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
                ? Activator.CreateInstance(targetMethod.ReturnType)
                : null;
        }
    }
}
