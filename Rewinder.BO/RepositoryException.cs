/*
 * Reports failures of the hg process, such as text it wrote to standard error or a timeout,
 * through the usual set of exception constructors.
 */
using System;

namespace Rewinder.BO
{
    public class RepositoryException : Exception
    {
        public RepositoryException()
            : base()
        {
        }

        public RepositoryException(string message)
            : base(message)
        {
        }

        public RepositoryException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets serialization rebuild the exception from stored data.
        /// </summary>
        protected RepositoryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
