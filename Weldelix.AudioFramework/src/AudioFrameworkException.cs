/*
 * Wraps framework failures in one exception type, built from another exception, from a message, or
 * from both.
 */
using System;

namespace Weldelix.AudioFramework
{
    public class AudioFrameworkException : ApplicationException
    {
        /// <summary>
        /// Reuses the inner exception's message, so a null ex throws before the base constructor
        /// runs.
        /// </summary>
        public AudioFrameworkException(Exception ex) : base(ex.Message, ex)
        {
        }

        public AudioFrameworkException(string message) : base(message)
        {
        }

        public AudioFrameworkException(string message, Exception ex) : base(message, ex)
        {
        }
    }
}
