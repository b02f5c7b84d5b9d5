/*
 * Declares an exception type that carries no message, data or inner exception.
 */
using System;

namespace SimulationPlugin.Exceptions
{
    public class IncorrectPlatformException : Exception
    {
        public IncorrectPlatformException()
        {
        }
    }
}
