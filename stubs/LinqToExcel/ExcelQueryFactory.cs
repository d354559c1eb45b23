// Stand-in for LinqToExcel's ExcelQueryFactory, Row and Cell, read with ExcelDataReader.
// Worksheet() reads the first sheet of an .xls, .xlsx or .csv file: as LinqToExcel does, the first
// row holds the column names and each later row becomes one Row of Cells.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExcelDataReader;

namespace LinqToExcel
{
    public class Cell
    {
        public Cell(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class Row : List<Cell>
    {
        public Row(IEnumerable<Cell> cells) : base(cells)
        {
        }
    }

    public class ExcelQueryFactory
    {
        public ExcelQueryFactory(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; set; }

        public IQueryable<Row> Worksheet()
        {
            var rows = new List<Row>();
            using (FileStream stream = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = Path.GetExtension(FileName).Equals(".csv", StringComparison.OrdinalIgnoreCase)
                ? ExcelReaderFactory.CreateCsvReader(stream)
                : ExcelReaderFactory.CreateReader(stream))
            {
                // The first row holds the column names.
                bool header = true;
                while (reader.Read())
                {
                    if (!header)
                        rows.Add(new Row(Enumerable.Range(0, reader.FieldCount).Select(i => new Cell(reader.GetValue(i)))));
                    header = false;
                }
            }
            return rows.AsQueryable();
        }
    }
}
