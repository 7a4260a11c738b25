/*
 * Logging contract with a settable ModuleName plus info, warning and error methods, one error
 * overload also taking an exception.
 */
using System;

namespace LogManager
{
    public interface ILogger
    {
        string ModuleName { get; set; }
        void Error(Exception ex, string message);
        void Error(string message);
        void Info(string message);
        void Warning(string message);
    }
}
