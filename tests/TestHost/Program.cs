using System;
using System.Linq;
using System.Reflection;

namespace TestHost
{
    /// <summary>mono &lt;folder&gt;/TestHost.exe &lt;assembly&gt; &lt;type&gt; &lt;static method(string[])&gt; [args...]; the method's int is the exit code.</summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            MethodInfo method = Assembly.LoadFrom(args[0]).GetType(args[1], true).GetMethod(args[2], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (int)method.Invoke(null, new object[] { args.Skip(3).ToArray() });
        }
    }
}
