using System;

namespace Jalsano.Framework
{
    public static class Common
    {
        public static readonly DateTime DefaultDate = default(DateTime);

        public static int ConvertToInt(object value)
        {
            return Relyon.Framework.Common.ConvertToInt(value);
        }

        /// <summary>Numbers and numeric text (current culture) as double; anything else gives 0.</summary>
        public static double ConvertToDouble(object value)
        {
            if (value == null || value is DBNull)
                return 0;
            if (value is string text)
            {
                double.TryParse(text, out double result);
                return result;
            }
            return Convert.ToDouble(value);
        }
    }

    /// <summary>
    /// Values are the database FORMIDs: 1 = Form24 (salary), 2 = 26Q (resident, no member),
    /// 3 = 27Q, 4 = 27EQ, 5 = 15CA, 6 = ThirtyNine, 7 = Category III.
    /// </summary>
    public enum FormType
    {
        Form24 = 1,
        Form27Q = 3,
        Form27EQ = 4,
        FORM15CA = 5,
        ThirtyNine = 6,
        Category_III = 7,
    }
}
