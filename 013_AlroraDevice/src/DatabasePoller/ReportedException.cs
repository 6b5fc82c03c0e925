/*
 * Wraps an exception with an empty message; details stay in InnerException.
 */
using System;

namespace Alrora.Device.DatabasePoller
{
    public class ReportedException : Exception
    {
        public ReportedException(Exception ex)
            :base("", ex)
        {}
    }
}
