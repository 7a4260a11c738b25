/*
 * Implements the Resto.Front.Api ILog contract without a plugin context. Error(string) prints the
 * message to standard output with an [ERROR] prefix. Every other method, including the Error
 * overload that takes an exception, returns without doing anything.
 */
using System;
using Resto.Front.Api;

namespace NinjectKernel.DIModules
{
    class NonContextLog : ILog
    {
        public void Error(string message)
        {
            // For the message "disk full" this writes the line "[ERROR] disk full". A null message
            // yields only the prefix and a trailing space, because interpolation turns null into
            // an empty string.
            Console.WriteLine($"[ERROR] {message}");
        }

        /// <summary>
        /// This overload prints neither the message nor the exception, so an error logged with an
        /// exception leaves no output.
        /// </summary>
        public void Error(string message, Exception exception)
        {
        }

        public void ErrorFormat(string format, object arg)
        {
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
        }

        /// <summary>
        /// Format overloads never evaluate their arguments, so a malformed format string raises
        /// nothing here.
        /// </summary>
        public void ErrorFormat(string format, params object[] args)
        {
        }

        public void Info(string message)
        {
        }

        public void InfoFormat(string format, object arg)
        {
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
        }

        public void InfoFormat(string format, params object[] args)
        {
        }

        public void Warn(string message)
        {
        }

        public void WarnFormat(string format, object arg)
        {
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
        }

        public void WarnFormat(string format, params object[] args)
        {
        }
    }
}
