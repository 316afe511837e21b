// Stand-in for ReflectionStudio.Core (outside library, not served by any registry): the error trace of every catch block.
using System;
using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Trace.TraceError("{0}: {1}", ex.Message, message);
            Console.Error.WriteLine(ex.Message + Environment.NewLine + message);
        }
    }
}
