using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace Relyon.Framework
{
    public static class Common
    {
        /// <summary>Stands for "no date"; never stored.</summary>
        public static readonly DateTime DefaultDate = default(DateTime);
        /// <summary>The empty date that is stored: the earliest a SQL datetime column takes comfortably.</summary>
        public static readonly DateTime NullDate = new DateTime(1900, 1, 1);

        /// <summary>Numbers and numeric text as int; null, DBNull and non-numeric text give 0.</summary>
        public static int ConvertToInt(this object value)
        {
            if (value == null || value is DBNull)
                return 0;
            if (value is string text)
            {
                int.TryParse(text, out int result);
                return result;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>The value as text, untrimmed; null and DBNull give "".</summary>
        public static string ConvertToString(this object value)
        {
            return value == null || value is DBNull ? string.Empty : Convert.ToString(value);
        }
    }

    /// <summary>Select (0) means nothing chosen; the months carry their calendar numbers.</summary>
    public enum Month
    {
        Select = 0,
        January = 1,
        February = 2,
        March = 3,
        April = 4,
        May = 5,
        June = 6,
        July = 7,
        August = 8,
        September = 9,
        October = 10,
        November = 11,
        December = 12,
    }
}

namespace Relyon.Framework.Utils
{
    public static class ListConvertor
    {
        /// <summary>
        /// One table: a leading serial number column, then one column per public property of
        /// elementType in declaration order, named after it.
        /// </summary>
        public static DataSet ConvertToDataSet(Type elementType, IList list)
        {
            DataTable table = new DataTable(elementType.Name);
            table.Columns.Add("SNo", typeof(int));
            PropertyInfo[] properties = elementType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            int sno = 0;
            foreach (object item in list)
            {
                DataRow row = table.NewRow();
                row[0] = ++sno;
                for (int i = 0; i < properties.Length; i++)
                    row[i + 1] = properties[i].GetValue(item, null) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }
    }
}
