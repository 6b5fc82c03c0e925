/*
 * Carries no message or data of its own; the exception type alone signals the condition.
 */
using System;
using System.ServiceModel;

namespace Alrora.WcfService
{

    public class IncorrectTargetException : Exception
    {
        public IncorrectTargetException()
        {
        }
    }
}
