using System;

namespace Shark.Components
{
    /// <summary>
    /// A generic thrown exception from a Service.
    /// </summary>
    public class ServiceException : Exception
    {
        /// <summary>
        /// Every constructor is internal, so code outside this assembly can catch this type but
        /// cannot create or subclass it.
        /// </summary>
        internal ServiceException()
        {

        }

        internal ServiceException(String message) : base(message)
        {

        }

        internal ServiceException(String message, Exception innerException) : base(message, innerException)
        {

        }
    }

    /// <summary>
    /// An exception for when a request is not processed.
    /// </summary>
    public class NotProcessedServiceException : ServiceException
    {
        /// <summary>
        /// These constructors are public, so any caller can throw this type. A catch of
        /// ServiceException also catches it.
        /// </summary>
        public NotProcessedServiceException() : base()
        {
        }

        public NotProcessedServiceException(String message) : base(message)
        {
        }

        public NotProcessedServiceException(String message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
