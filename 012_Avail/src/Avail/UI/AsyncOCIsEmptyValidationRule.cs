/*
 * Validation rule that passes only when the bound directory collection has at least one entry,
 * otherwise failing with a message for the user.
 */
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Avail.UI.ViewModels;
using Hydrogen.Net.Core;

namespace Avail.UI;

public class AsyncOCIsEmptyValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // The value is cast directly, so binding any other type throws here.
        if(((AsyncObservableCollection<StreamDirectoryViewModel>)value).Count() > 0)
        {
            return new ValidationResult(true, null);
        }
        else
        {
            return new ValidationResult(false, "At least one directory is required");

        }
    }
}
