/*
 * Validation rule for WPF bindings that accepts text parsing to a float within an inclusive
 * Min..Max range. Any other input gets a localized message built from resource strings, the
 * optional Description and the Unit. Min defaults to 0 and Max to float.MaxValue, and both can be
 * changed after the rule is attached to a binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace GarroRa
{
    public class FloatRangeRule : System.Windows.Controls.ValidationRule
    {
        private float _fMin;
        public  float Min
        {
            get { return _fMin; }
            set { _fMin = value; }
        }

        private float _fMax = float.MaxValue;
        public  float Max
        {
            get { return _fMax; }
            set { _fMax = value; }
        }

        public string Description
        {
            get;
            set;
        }

        public string Unit
        {
            get;
            set;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            float fVal;
            string strInfo = "";
            // Parsing uses the current culture's number format.
            if (float.TryParse(value.ToString(), out fVal))
            {
                // Both ends are inclusive: with Min 0 and Max 10, the value 10 passes and 10.01
                // fails.
                if (fVal >= _fMin && fVal <= _fMax)
                {
                    return new ValidationResult(true, strInfo);
                }
                else
                {
                    // Description and Unit must be non-null on this path, since Trim is called on
                    // both.
                    Description = Description.Trim();
                    string strUnit = Unit.Trim();
                    // The range template receives min, max and unit as its three arguments, and
                    // the description is prefixed only when it is non-empty.
                    strInfo = string.Format(CLanguageHelper.FromResourceDictionary("ValidationRuleMessage.Float.Range"), _fMin, _fMax, strUnit);
                    if (!string.IsNullOrEmpty(Description))
                        strInfo = Description + CLanguageHelper.FromResourceDictionary("ValidationRuleMessage.Float.Dot") + strInfo;
                    return new ValidationResult(false, strInfo);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(Description))
                    strInfo = Description + CLanguageHelper.FromResourceDictionary("ValidationRuleMessage.Float.Value");
                else
                    strInfo = CLanguageHelper.FromResourceDictionary("ValidationRuleMessage.Float.DefaultDescription");
                strInfo += CLanguageHelper.FromResourceDictionary("ValidationRuleMessage.Float.AsFloat");
                return new ValidationResult(false, strInfo);
            }
           
        }

    }
}
