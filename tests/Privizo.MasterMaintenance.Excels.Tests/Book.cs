/*
 * Builds xlsx workbooks from the text layouts in layouts.txt, runs the reader classes on them by
 * reflection, and turns a reader's public state into text for assertions. The static constructor
 * runs once before any member is used. It recreates the workbooks folder, writes a version-1
 * template for every concrete BaseExcelVersion subclass, and parses the layouts. Write and
 * Expected both read the parsed layouts. Read builds the reader and its version object through the
 * same constructor lookup as NewVersion, so the バージョン sheet that Write fills matches the version
 * the reader is given.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace Privizo.MasterMaintenance.Excels.Tests
{
    /// <summary>
    /// Writes workbooks in each reader's layout and reads them back through the reader.
    /// layouts.txt: "[Reader]", then one line per sheet in order, "name | A1=text | B2=*value";
    /// a value marked with "*" must come back from the reader. The sheet "バージョン" gets the
    /// reader's version name and number. The templates of every version are written once.
    /// </summary>
    internal static class Book
    {
        /// <summary>
        /// The output folder beside the test binaries; the static constructor empties it on each
        /// run.
        /// </summary>
        private static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workbooks");
        /// <summary>
        /// Maps each reader name to its sheet lines in file order, since Write creates sheets in
        /// the order they are first named.
        /// </summary>
        private static readonly Dictionary<string, List<string>> Layouts = new Dictionary<string, List<string>>();

        static Book()
        {
            if (Directory.Exists(Folder))
            {
                // Removes workbooks from earlier runs; each Write adds a new file under a fresh
                // name.
                Directory.Delete(Folder, true);
            }
            Directory.CreateDirectory(Folder);
            Directory.CreateDirectory(BaseExcelVersion.TemplateDirectory);
            foreach (var type in typeof(BaseExcelVersion).Assembly.GetTypes().Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(BaseExcelVersion))))
            {
                // Activator needs a public parameterless constructor on each version class.
                // Version 1 is the value VersionIsReadFromItsTemplate expects after it restores
                // the template.
                WriteTemplate(((BaseExcelVersion)Activator.CreateInstance(type)).Name, "1");
            }

            string reader = null;
            // Blank lines are skipped. The file must open with a [Reader] line, because a sheet
            // line before any header would index the dictionary with a null key and throw.
            foreach (var line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layouts.txt")).Where(l => l.Trim() != ""))
            {
                if (line.StartsWith("["))
                {
                    // [UnitExcel] becomes the key UnitExcel and the current section for the lines
                    // that follow.
                    Layouts[reader = line.Trim('[', ']')] = new List<string>();
                }
                else
                {
                    Layouts[reader].Add(line);
                }
            }
        }

        /// <summary>
        /// One object array per reader, the row shape that xUnit MemberData expects.
        /// </summary>
        public static IEnumerable<object[]> Readers => Layouts.Keys.Select(k => new object[] { k });

        /// <summary>
        /// Overwrites the template file of a version: B1 holds the name and B2 the version text.
        /// </summary>
        public static void WriteTemplate(string name, string version)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("バージョン");
                sheet.Cell("B1").Value = name;
                sheet.Cell("B2").Value = version;
                workbook.SaveAs(Path.Combine(BaseExcelVersion.TemplateDirectory, name + ".xlsx"));
            }
        }

        /// <summary>
        /// Writes the workbook of a reader; each change is a sheet line that overrides cells
        /// ("name | A1=text") or "-name", which leaves the sheet out.
        /// </summary>
        public static string Write(string reader, params string[] changes)
        {
            // A GUID in N format gives each call its own file.
            var path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".xlsx");
            using (var workbook = new XLWorkbook())
            {
                // Layout lines come first and changes after. A change naming an existing sheet
                // overwrites its cells, and one naming a new sheet adds that sheet at the end.
                foreach (var line in Layouts[reader].Concat(changes))
                {
                    // Parts are split on |, so no cell text in a layout can contain that
                    // character.
                    var parts = line.Split('|').Select(p => p.Trim()).ToArray();
                    if (parts[0].StartsWith("-"))
                    {
                        workbook.Worksheet(parts[0].Substring(1)).Delete();
                        continue;
                    }
                    if (!workbook.TryGetWorksheet(parts[0], out IXLWorksheet sheet))
                    {
                        sheet = workbook.AddWorksheet(parts[0]);
                        // Filled only when the sheet is first created. A later line such as バージョン
                        // | B2=2 then overwrites the version number, which UnitExcel reports as
                        // template ver.2.
                        if (parts[0] == "バージョン")
                        {
                            var version = NewVersion(reader);
                            sheet.Cell("A1").Value = "名称";
                            sheet.Cell("B1").Value = version.Name;
                            sheet.Cell("A2").Value = "バージョン";
                            sheet.Cell("B2").Value = version.Version;
                        }
                    }
                    foreach (var cell in parts.Skip(1))
                    {
                        // Splits at the first =, so a value may itself contain =, and A3= gives an
                        // empty value. Every cell part needs an =; otherwise Substring gets a
                        // length of -1 and throws.
                        var at = cell.IndexOf('=');
                        // The leading * marks an expected value and is dropped. The two characters
                        // backslash and n become a line break, as in multi-line header cells.
                        sheet.Cell(cell.Substring(0, at)).Value = cell.Substring(at + 1).TrimStart('*').Replace("\\n", "\n");
                    }
                }
                workbook.SaveAs(path);
            }
            return path;
        }

        /// <summary>
        /// The values marked with "*" in the reader's layout.
        /// </summary>
        public static IEnumerable<string> Expected(string reader) =>
            Layouts[reader].SelectMany(l => l.Split('|').Skip(1)).Select(c => c.Trim()).Where(c => c.Contains("=*")).Select(c => c.Substring(c.IndexOf("=*") + 2));

        /// <summary>
        /// Runs the reader as the program does: constructor, then Read() or ToCSV() where it has one.
        /// </summary>
        public static BaseExcel Read(string reader, string path)
        {
            // Finds the reader by its simple class name; Single throws if no type or several types
            // have that name.
            var type = typeof(BaseExcel).Assembly.GetTypes().Single(t => t.Name == reader);
            var ctor = type.GetConstructors().Single();
            // Readers take the path either as a string or wrapped in a FilePathElement.
            var first = ctor.GetParameters()[0].ParameterType == typeof(string) ? (object)path : new FilePathElement(path);
            try
            {
                // The second constructor parameter is the reader's version class, built with its
                // parameterless constructor.
                var excel = (BaseExcel)ctor.Invoke(new[] { first, Activator.CreateInstance(ctor.GetParameters()[1].ParameterType) });
                (type.GetMethod("Read", Type.EmptyTypes) ?? type.GetMethod("ToCSV", Type.EmptyTypes))?.Invoke(excel, null);
                return excel;
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps the reader's exception in TargetInvocationException. Rethrowing
                // the inner one keeps its type, message and stack, so tests can match the reader's
                // own message.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Uses the same lookup as Read, so the version written to the バージョン sheet is the one the
        /// reader is constructed with.
        /// </summary>
        private static BaseExcelVersion NewVersion(string reader) =>
            (BaseExcelVersion)Activator.CreateInstance(typeof(BaseExcel).Assembly.GetTypes().Single(t => t.Name == reader).GetConstructors().Single().GetParameters()[1].ParameterType);

        /// <summary>
        /// Every value the reader holds in its public properties and fields, one a line, and the
        /// CSV it wrote.
        /// </summary>
        public static string Dump(BaseExcel excel)
        {
            var text = new StringBuilder();
            Dump(excel, text, 0);
            // The output file of a CSV-writing reader is appended as Shift_JIS text, so expected
            // values can also be found in the CSV.
            if (excel is ConvertCSVBaseExcel csv && File.Exists(csv.CSVFilePath.Value))
            {
                text.Append(File.ReadAllText(csv.CSVFilePath.Value, Encoding.GetEncoding("Shift_JIS")));
            }
            return text.ToString();
        }

        private static void Dump(object value, StringBuilder text, int depth)
        {
            // Case order matters. A string is IEnumerable, so it must be caught before the
            // enumerable case. DateTime is IFormattable, so it must come before the number case to
            // get the yyyy/MM/dd form.
            switch (value)
            {
                case null:
                    return;
                case string _:
                case Enum _:
                case bool _:
                    text.AppendLine(value.ToString());
                    return;
                case DateTime date:
                    text.AppendLine(date.ToString("yyyy/MM/dd"));
                    return;
                case IFormattable number:
                    // The invariant culture keeps the decimal point fixed, for example 1500.5
                    // rather than 1500,5.
                    text.AppendLine(number.ToString(null, CultureInfo.InvariantCulture));
                    return;
                case IEnumerable items:
                    foreach (var item in items)
                    {
                        Dump(item, text, depth + 1);
                    }
                    return;
            }
            // Leaf values are written at any depth, but objects deeper than 8 levels and version
            // objects are not walked.
            if (depth > 8 || value is BaseExcelVersion)
            {
                return;
            }
            var type = value.GetType();
            // Indexers are left out, since GetValue without index arguments would throw on them.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
            {
                Dump(property.GetValue(value), text, depth + 1);
            }
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Dump(field.GetValue(value), text, depth + 1);
            }
        }
    }
}
