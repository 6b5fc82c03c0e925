/*
 * Checks that a bound value is an HL7 message by trying to parse it. Any exception becomes an
 * invalid result carrying the exception chain as its error content.
 */
using System;
using System.Windows.Controls;
using Alrora.Core;
using Alrora.Core.HL7;
using System.Globalization;

namespace Alrora.MessageViewers
{
    public class HL7Validator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {

                if (value is HL7Message) 
                    return new ValidationResult(true, null);

                // The parsed object is discarded, since only whether the constructor throws
                // matters. A non-string value makes the cast throw, which is reported as invalid.
                new HL7Message((string)value);
                return new ValidationResult(true, null);
            }
            catch (Exception ex)
            {
                return new ValidationResult(false, ex.GetExceptionChain(false));
            }
        }
    }
}
