/*
 * Lets calling code supply WPF validation logic through an event instead of a subclass.
 */
using System.Windows.Controls;
using System.Globalization;

namespace Alnotor.Infrastructure.Forms
{
    class CustomValidationRule: ValidationRule
    {
        public event OnValidateEventHandler OnValidate;
       public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // With no handler attached, every value passes.
            return  OnValidate != null ?  OnValidate.Invoke(value, cultureInfo)
                : new ValidationResult(true,null);
        }
    }
}
