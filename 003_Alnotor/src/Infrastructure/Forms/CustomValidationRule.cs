/*
 * A WPF validation rule that hands each check to the handler subscribed to OnValidate.
 */
using System.Windows.Controls;
using System.Globalization;

namespace Alnotor.Infrastructure.Forms
{
    class CustomValidationRule : ValidationRule
    {
        public event OnValidateEventHandler OnValidate;
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // With no subscriber, every value passes as valid.
            if (OnValidate != null)
                return OnValidate(value, cultureInfo);
            else
                return new ValidationResult(true, null);
        }
    }
}
