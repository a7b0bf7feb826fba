/*
 * Holds the operator choices, each an operator with its label, offered for one plot type; the list
 * can be replaced after construction.
 */
using System;
using BrimerelFisher.CommonCore.Data;

namespace BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions
{
    internal class TraceOperatorOptions
    {
        public TraceOperatorOptions(Tuple<TraceOperator, string>[] operators)
        {
            Operators = operators;
        }

        public Tuple<TraceOperator, string>[] Operators { get; set; }
    }
}
