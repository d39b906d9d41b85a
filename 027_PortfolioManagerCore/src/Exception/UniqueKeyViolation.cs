/*
 * Declares an internal exception type that derives from ApplicationException and has only a
 * parameterless constructor.
 */
using System;

namespace PortfolioManager.Core.Exception
{
    class UniqueKeyViolation : ApplicationException
    {
        public UniqueKeyViolation() : base() 
        { }
    }
}
