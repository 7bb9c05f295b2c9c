/*
 * An application-specific exception type that adds no members of its own and passes each
 * constructor's arguments straight to Exception.
 */
using System;

namespace CalroLix
{
    public class CustomException : Exception
    {
        public CustomException(string message)
            : base(message)
        {
        }

        public CustomException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public CustomException()
            : base()
        {
        }
    }
}
