// Stand-in for the GemBox.Spreadsheet library (not to be had here): this is not the real library.
// Only the members that the CSV import calls: load an xlsx, xls or delimited text file from a stream and read
// the cells of its worksheets. The reading itself is handed on to the ExcelDataReader package.
using System.Collections.Generic;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// The caller's licence key: this stand-in keeps no licence and makes no key, so it refuses every key but the one
    /// a test's own call hands it through AcceptLicenseKey.
    /// </summary>
    public static class SpreadsheetInfo
    {
        private static string acceptedLicenseKey;

        /// <summary>For tests only: the key SetLicense accepts from now on (null: none).</summary>
        public static void AcceptLicenseKey(string licenseKey)
        {
            acceptedLicenseKey = licenseKey;
        }

        public static void SetLicense(string licenseKey)
        {
            if (licenseKey == null || licenseKey != acceptedLicenseKey)
                throw new System.InvalidOperationException("The license key is not valid.");
        }
    }

    public enum CsvType
    {
        CommaDelimited,
        TabDelimited,
        PipeDelimited
    }

    /// <summary>Which file format to load.</summary>
    public class LoadOptions
    {
        internal enum Format { Xlsx, Xls, Csv }

        internal Format FileFormat { get; }

        internal LoadOptions(Format format)
        {
            FileFormat = format;
        }

        public static LoadOptions XlsxDefault => new LoadOptions(Format.Xlsx);
        public static LoadOptions XlsDefault => new LoadOptions(Format.Xls);
        public static CsvLoadOptions CsvDefault => new CsvLoadOptions();
    }

    /// <summary>Delimited text: the separator and the encoding used when the text has no byte order mark.</summary>
    public class CsvLoadOptions : LoadOptions
    {
        public CsvLoadOptions() : base(Format.Csv)
        {
            Encoding = Encoding.UTF8;
            Type = CsvType.CommaDelimited;
        }

        public Encoding Encoding { get; set; }
        public CsvType Type { get; set; }

        internal char Separator
        {
            get
            {
                switch (Type)
                {
                    case CsvType.TabDelimited: return '\t';
                    case CsvType.PipeDelimited: return '|';
                    default: return ',';
                }
            }
        }
    }

    public class ExcelFile
    {
        public List<ExcelWorksheet> Worksheets { get; } = new List<ExcelWorksheet>();

        public static ExcelFile Load(Stream stream, LoadOptions options)
        {
            IExcelDataReader reader;
            switch (options.FileFormat)
            {
                case LoadOptions.Format.Xls:
                    reader = ExcelReaderFactory.CreateBinaryReader(stream);
                    break;
                case LoadOptions.Format.Csv:
                    var csv = (CsvLoadOptions)options;
                    reader = ExcelReaderFactory.CreateCsvReader(stream, new ExcelReaderConfiguration
                    {
                        FallbackEncoding = csv.Encoding,
                        AutodetectSeparators = new[] { csv.Separator }
                    });
                    break;
                default:
                    reader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                    break;
            }

            var file = new ExcelFile();
            using (reader)
            {
                do
                {
                    var sheet = new ExcelWorksheet();
                    while (reader.Read())
                    {
                        var row = new ExcelRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row.AllocatedCells.Add(new ExcelCell { Value = reader.GetValue(i) });
                        }
                        // Cells after the last one holding a value are not allocated.
                        while (row.AllocatedCells.Count > 0 && IsEmpty(row.AllocatedCells[row.AllocatedCells.Count - 1].Value))
                        {
                            row.AllocatedCells.RemoveAt(row.AllocatedCells.Count - 1);
                        }
                        sheet.Rows.Add(row);
                    }
                    // Rows after the last one holding a value are not allocated either.
                    while (sheet.Rows.Count > 0 && sheet.Rows[sheet.Rows.Count - 1].AllocatedCells.Count == 0)
                    {
                        sheet.Rows.RemoveAt(sheet.Rows.Count - 1);
                    }
                    file.Worksheets.Add(sheet);
                } while (reader.NextResult());
            }
            return file;
        }

        private static bool IsEmpty(object value)
        {
            return value == null || (value is string && ((string)value).Length == 0);
        }
    }

    public class ExcelWorksheet
    {
        public List<ExcelRow> Rows { get; } = new List<ExcelRow>();
    }

    public class ExcelRow
    {
        public List<ExcelCell> AllocatedCells { get; } = new List<ExcelCell>();
    }

    public class ExcelCell
    {
        public object Value { get; set; }
    }
}
