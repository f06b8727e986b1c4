/*
 * A WPF validation rule that fails when the name already exists as a custom report folder, with a
 * message made of the name followed by localized text.
 */
using System.Globalization;
using System.Windows.Controls;

namespace GarroRa.Control.Report
{
    public class CutsomReportMenuItemNameValidationRuler : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A value that is not a string becomes null, which never matches a folder, so it
            // passes validation.
            string strMenuItemName = value as string;

            if (CCustomReportMenuItemManager.MenuItemNameIsExists(strMenuItemName))
            {
                string strMessage = strMenuItemName + CLanguageHelper.FromResourceDictionary("ValidationRuleMessage.Exist");
                return new ValidationResult(false, strMessage);
            }
            return ValidationResult.ValidResult;
        }
    }    
}
