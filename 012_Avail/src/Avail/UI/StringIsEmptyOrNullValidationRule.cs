/*
 * Validation rule that rejects a null, empty or whitespace-only value.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Avail.UI;

public class StringIsEmptyOrNullValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // A null value gives a null string, which also fails.
        if(!string.IsNullOrWhiteSpace(value?.ToString()))
        {
            return new ValidationResult(true, null);
        }
        else
        {
            return new ValidationResult(false, "A Target Channel is required");
        }
    }
}
