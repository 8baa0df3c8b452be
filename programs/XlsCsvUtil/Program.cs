using System;
using System.Reflection;

namespace XlsCsvUtil
{
    /// <summary>
    /// Start of the exchange utility: hands the command line to MainForm.Main (private, in the library) and
    /// returns its exit code.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            MethodInfo main = typeof(Alnotor.ZalvaVik.MainForm).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                return (int)main.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
