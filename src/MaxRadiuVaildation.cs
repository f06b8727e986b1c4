/*
 * Validation rule for the MaxRadiu text box that accepts only whole numbers from 101 to 3200
 * inclusive.
 */
using System.Windows.Controls;

namespace GarroRa
{
    public class MaxRadiuVaildation : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string m = (string) value;
            if (string.IsNullOrEmpty(m))
            {
                return new ValidationResult(false, "MaxRadiu Can't be Null.");
            }
            int num;
            if (!int.TryParse(m, out num))
            {
                return new ValidationResult(false, "MaxRadiu must be a number.");
            }
            // The lower bound is exclusive and the upper inclusive: "100" fails while "101" and
            // "3200" pass, and both ends return the same message.
            if (num > 3200 || num <= 100)
            {
                return new ValidationResult(false, "MaxRadiu is large than 3200mm.");
            }
            return new ValidationResult(true, null);
        }
    }
}
