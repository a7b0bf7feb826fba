/*
 * Holds the secondary trace types, each with its display label, offered for one plot type; the
 * array is set once at construction.
 */
using System;

namespace BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions
{
    internal class TraceTypeOptions
    {
        public TraceTypeOptions(Tuple<ChromTraceType, string>[] traceTypes)
        {
            TraceTypes = traceTypes;
        }

        public Tuple<ChromTraceType, string>[] TraceTypes { get; }
    }
}
