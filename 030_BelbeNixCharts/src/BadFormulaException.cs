/*
 * Exception that carries the name of the failing formula along with its message.
 */
using System;

namespace BelbeNix.Charts
{
    public class BadFormulaException : ApplicationException
    {
        public string FormulaName;
        public BadFormulaException(string formulaName, string message) : base(message)
        {
            FormulaName = formulaName;
        }
    }
}
