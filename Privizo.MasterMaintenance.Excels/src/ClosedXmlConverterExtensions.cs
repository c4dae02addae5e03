/*
 * Maps worksheet rows onto instances of a class by reflection and converts single cells to typed
 * values. ClosedXmlRangeConverter lists the public properties of T once. Then, for each row from
 * the start row to the last used row, it fills property n from column n+1 through the To
 * extension, which picks a parser by property type. Each parser reads the cell's text and falls
 * back to 0, false, an empty string, DateTime's default or null when the value is missing or fails
 * to parse.
 */
using System;
using System.Collections.Generic;
using ClosedXML.Excel;
using System.Reflection;

namespace Privizo.MasterMaintenance.Excels;


public class ClosedXmlRangeConverter<T>
    where T : class, new()
{
    IXLWorksheet WorkSheet { get; }
    /// <summary>
    /// The order GetProperties returns decides column order, so reordering the properties of T
    /// shifts which column each one reads.
    /// </summary>
    List<PropertyInfo> Columns { get; } = new();
    int DataStartRow { get; }
    int RowCount { get; }
    public ClosedXmlRangeConverter(IXLWorksheet sh, int dataStartRow)
    {
        this.WorkSheet = sh;
        var cols = typeof(T).GetProperties();
        this.Columns.AddRange(cols);
        DataStartRow = dataStartRow;
        // Blank rows above the last used row are still converted, each into an item holding
        // default or empty values.
        RowCount = sh.LastRowUsed().RowNumber();
    }

    public T ToItem(int row)
    {
        T res = new();

        for (int c = 0; c < this.Columns.Count; c++)
        {
            var col = Columns[c];
            // ClosedXML numbers columns from 1, hence c + 1.
            var val = WorkSheet.Cell(row, c + 1).To(col);
            col.SetValue(res, val);
        }
        return res;
    }

    public List<T> ToList()
    {
        List<T> list = new();

        // DataStartRow skips header rows, so with a start row of 2 and a last used row of 10 the
        // list holds 9 items.
        for (int r = DataStartRow; r <= RowCount; r++)
        {
            var res = ToItem(r);
            list.Add(res);
        }
        return list;
    }

}

public static class ClosedXmlCellExtensions
{
    public static int ToInt(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return 0;
        }
        if (int.TryParse(cell.Value.ToString(), out int res))
        {
            return res;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The nullable variants return null instead of 0 when parsing fails, which lets callers tell
    /// an empty or bad cell from a real zero.
    /// </summary>
    public static int? ToNullableInt(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return null;
        }
        if (int.TryParse(cell.Value.ToString(), out int res))
        {
            return res;
        }
        else
        {
            return null;
        }
    }
    public static double ToDouble(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return 0;
        }
        if (double.TryParse(cell.Value.ToString(), out double res))
        {
            return res;
        }
        else
        {
            return 0;
        }
    }
    public static double? ToNullableDouble(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return null;
        }
        if (double.TryParse(cell.Value.ToString(), out double res))
        {
            return res;
        }
        else
        {
            return null;
        }
    }
    public static decimal ToDecimal(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return 0;
        }
        if (decimal.TryParse(cell.Value.ToString(), out decimal res))
        {
            return res;
        }
        else
        {
            return 0;
        }
    }
    public static decimal? ToNullableDecimal(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return null;
        }
        if (decimal.TryParse(cell.Value.ToString(), out decimal res))
        {
            return res;
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// Text that does not parse yields DateTime's default value.
    /// </summary>
    public static DateTime ToDateTime(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return default;
        }
        if (DateTime.TryParse(cell.Value.ToString(), out DateTime res))
        {
            return res;
        }
        else
        {
            return default;
        }
    }
    public static DateTime? ToNullableDateTime(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return null;
        }
        if (DateTime.TryParse(cell.Value.ToString(), out DateTime res))
        {
            return res;
        }
        else
        {
            return null;
        }
    }
    public static bool ToBoolean(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return false;
        }
        // bool.TryParse accepts only "True" or "False" in any letter case, so text such as "1" or
        // "yes" becomes false.
        if (bool.TryParse(cell.Value.ToString(), out bool res))
        {
            return res;
        }
        else
        {
            return false;
        }
    }

    public static bool? ToNullableBoolean(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return null;
        }
        if (bool.TryParse(cell.Value.ToString(), out bool res))
        {
            return res;
        }
        else
        {
            return null;
        }
    }
    public static string ToText(this IXLCell cell)
    {
        if (cell.Value is null)
        {
            return "";
        }
        return cell.Value.ToString();
    }

    /// <summary>
    /// The converter is chosen by exact property type. Any other type, including long and decimal,
    /// gets null.
    /// </summary>
    public static object? To(this IXLCell cell, PropertyInfo pi)
    {
        var t = pi.PropertyType;
        if (t == typeof(int))
        {
            return cell.ToInt();
        }
        if (t == typeof(int?))
        {
            return cell.ToNullableInt();
        }
        if (t == typeof(double))
        {
            return cell.ToDouble();
        }
        if (t == typeof(double?))
        {
            return cell.ToNullableDouble();
        }
        if (t == typeof(bool))
        {
            return cell.ToBoolean();
        }
        if (t == typeof(bool?))
        {
            return cell.ToNullableBoolean();
        }
        if (t == typeof(DateTime))
        {
            return cell.ToDateTime();
        }
        if (t == typeof(DateTime?))
        {
            return cell.ToNullableDateTime();
        }
        if (t == typeof(string))
        {
            return cell.ToText();
        }


        return null;
    }
}
