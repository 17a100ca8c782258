/*
 * Parses decimals whether a comma or a dot marks the fraction: commas become dots, so "3,5" parses
 * as 3.5 under en-US rules.
 */
using System;
using System.Globalization;

namespace Renvetec.Framework
{
    public static class DecimalHelper
    {
        public static bool TryParse(string text, out decimal result)
        {
            result = 0;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            return decimal.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.GetCultureInfo("en-US"), out result);
        }
    }
}
