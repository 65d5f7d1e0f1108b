// A stand-in for the Excel object model (Microsoft.Office.Interop.Excel): only the members that the
// add-in (004 CalmeVo + 007 LorvoRix) calls, over an in-memory workbook, so that what the add-in writes
// into cells can be read back. It has no calculation engine: a formula cell holds its formula text as
// its value. Compiled into the add-in assembly beside 004's own embedded Excel types (InteropTypes.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class _Application
    {
        public Workbook ActiveWorkbook { get; set; }
        public object ActiveSheet { get; set; }
        public object Selection { get; set; }
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        public XlReferenceStyle ReferenceStyle { get; set; } = XlReferenceStyle.xlA1;
        public object StatusBar { get; set; }
        public RTD RTD { get; } = new RTD();
    }

    /// <summary>
    /// A new application holds workbook "Book1" with the active sheet "Sheet1", and cell A1 selected.
    /// </summary>
    public class Application : _Application
    {
        public Application()
        {
            ActiveWorkbook = new Workbook("Book1");
            Worksheet sheet = new Worksheet(this, "Sheet1");
            ActiveSheet = sheet;
            Selection = sheet.Cells[1, 1];
        }
    }

    public class RTD
    {
        public int ThrottleInterval { get; set; } = 2000;

        /// <summary>
        /// There are no RTD formulas to recalculate here.
        /// </summary>
        public void RefreshData() { }
    }

    public class Workbook
    {
        public Workbook(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public Microsoft.Vbe.Interop.VBProject VBProject { get; } = new Microsoft.Vbe.Interop.VBProject();
    }

    public class Worksheet
    {
        private readonly Dictionary<Tuple<int, int>, Range> _cells = new Dictionary<Tuple<int, int>, Range>();

        public Worksheet(Application application, string name)
        {
            Application = application;
            Name = name;
            CodeName = name;
            Cells = new Range(this, 1, 1, 1048576, 16384);
            Range = new RangeIndexer(this);
        }

        public Application Application { get; }
        public string Name { get; set; }
        public string CodeName { get; set; }
        public Range Cells { get; }
        public RangeIndexer Range { get; }
        public Shapes Shapes { get; } = new ShapeList();

        /// <summary>
        /// The block from the first to the last cell holding a value (A1 on an empty sheet).
        /// </summary>
        public Range UsedRange
        {
            get
            {
                List<Range> used = _cells.Values.Where(c => c.Value != null).ToList();
                if (used.Count == 0)
                    return Cell(1, 1);
                int row = used.Min(c => c.Row), col = used.Min(c => c.Column);
                return new Range(this, row, col, used.Max(c => c.Row) - row + 1, used.Max(c => c.Column) - col + 1);
            }
        }

        /// <summary>
        /// The block spanned by two cells (or ranges), whichever corners they are.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            Range a = (Range)Cell1, b = (Range)(Cell2 ?? Cell1);
            int row = Math.Min(a.Row, b.Row), col = Math.Min(a.Column, b.Column);
            int lastRow = Math.Max(a.Row + a.RowCount - 1, b.Row + b.RowCount - 1);
            int lastCol = Math.Max(a.Column + a.ColumnCount - 1, b.Column + b.ColumnCount - 1);
            if (row == lastRow && col == lastCol)
                return Cell(row, col);
            return new Range(this, row, col, lastRow - row + 1, lastCol - col + 1);
        }

        /// <summary>
        /// Each cell is one Range object that keeps the cell's value and format.
        /// </summary>
        internal Range Cell(int row, int col)
        {
            Tuple<int, int> key = Tuple.Create(row, col);
            Range cell;
            if (!_cells.TryGetValue(key, out cell))
            {
                cell = new Range(this, row, col, 1, 1);
                _cells[key] = cell;
            }
            return cell;
        }

        /// <summary>
        /// sh.Range[cell1, cell2], as the interop exposes get_Range.
        /// </summary>
        public class RangeIndexer
        {
            private readonly Worksheet _sheet;

            internal RangeIndexer(Worksheet sheet)
            {
                _sheet = sheet;
            }

            public Range this[object Cell1, object Cell2 = null]
            {
                get { return _sheet.get_Range(Cell1, Cell2); }
            }
        }

        private class ShapeList : Shapes
        {
            private readonly List<Shape> _shapes = new List<Shape>();

            public Shape _Default(object Index)
            {
                if (Index is string)
                    return _shapes.First(s => s.Name == (string)Index);
                return _shapes[Convert.ToInt32(Index) - 1];
            }

            public Shape AddShape(Microsoft.Office.Core.MsoAutoShapeType Type, float Left, float Top, float Width, float Height)
            {
                Shape shape = new Shape();
                _shapes.Add(shape);
                return shape;
            }

            public IEnumerator GetEnumerator()
            {
                return _shapes.GetEnumerator();
            }
        }
    }

    /// <summary>
    /// A block of cells. Reading a property reads the first cell; setting one sets every cell.
    /// Columns and Rows are the same block counted by columns or by rows.
    /// </summary>
    public class Range : IEnumerable
    {
        private readonly Worksheet _sheet;
        private readonly char _countBy;
        private object _value, _numberFormat, _horizontalAlignment, _verticalAlignment, _wrapText;
        private Font _font;
        private Interior _interior;
        private CellValidation _validation;

        internal Range(Worksheet sheet, int row, int col, int rows, int cols, char countBy = ' ')
        {
            _sheet = sheet;
            Row = row;
            Column = col;
            RowCount = rows;
            ColumnCount = cols;
            _countBy = countBy;
        }

        public Application Application { get { return _sheet.Application; } }
        public Worksheet Worksheet { get { return _sheet; } }
        public int Row { get; }
        public int Column { get; }
        internal int RowCount { get; }
        internal int ColumnCount { get; }
        public int Count { get { return _countBy == 'R' ? RowCount : _countBy == 'C' ? ColumnCount : RowCount * ColumnCount; } }
        public Range Columns { get { return new Range(_sheet, Row, Column, RowCount, ColumnCount, 'C'); } }
        public Range Rows { get { return new Range(_sheet, Row, Column, RowCount, ColumnCount, 'R'); } }

        private Range First { get { return _sheet.Cell(Row, Column); } }
        private IEnumerable<Range> Each { get { return this.Cast<Range>(); } }

        /// <summary>
        /// The cell at 1-based row and column within this block; setting it sets the cell's value.
        /// </summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return _sheet.Cell(Row + Convert.ToInt32(RowIndex) - 1, Column + Convert.ToInt32(ColumnIndex) - 1); }
            set { _sheet.Cell(Row + Convert.ToInt32(RowIndex) - 1, Column + Convert.ToInt32(ColumnIndex) - 1).Value = value; }
        }

        public object Value
        {
            get { return First._value; }
            set { foreach (Range c in Each) c._value = value; }
        }

        public object Formula
        {
            get { return First._value == null ? "" : First._value.ToString(); }
            set { Value = "".Equals(value) ? null : value; }
        }

        public object NumberFormat
        {
            get { return First._numberFormat; }
            set { foreach (Range c in Each) c._numberFormat = value; }
        }

        public object HorizontalAlignment
        {
            get { return First._horizontalAlignment; }
            set { foreach (Range c in Each) c._horizontalAlignment = value; }
        }

        public object VerticalAlignment
        {
            get { return First._verticalAlignment; }
            set { foreach (Range c in Each) c._verticalAlignment = value; }
        }

        public object WrapText
        {
            get { return First._wrapText; }
            set { foreach (Range c in Each) c._wrapText = value; }
        }

        public Font Font
        {
            get
            {
                if (Count == 1)
                    return First._font ?? (First._font = new Font(new Font[0]));
                return new Font(Each.Select(c => c.Font).ToList());
            }
        }

        public Interior Interior
        {
            get
            {
                if (Count == 1)
                    return First._interior ?? (First._interior = new Interior(new Interior[0]));
                return new Interior(Each.Select(c => c.Interior).ToList());
            }
        }

        public Validation Validation
        {
            get { return First._validation ?? (First._validation = new CellValidation()); }
        }

        /// <summary>
        /// Positions in points, with every column 48 and every row 15 points wide.
        /// </summary>
        public dynamic Left { get { return (Column - 1) * 48f; } }
        public dynamic Top { get { return (Row - 1) * 15f; } }
        public dynamic Height { get { return RowCount * 15f; } }

        /// <summary>
        /// Merging and column widths are not modelled.
        /// </summary>
        public void Merge() { }
        public void AutoFit() { }

        public void ClearContents()
        {
            Value = null;
        }

        /// <summary>
        /// The A1 address, absolute: "$B$5", or "$B$5:$D$7" for a block.
        /// </summary>
        public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
        {
            string first = "$" + ColumnLetters(Column) + "$" + Row;
            if (RowCount * ColumnCount == 1)
                return first;
            return first + ":$" + ColumnLetters(Column + ColumnCount - 1) + "$" + (Row + RowCount - 1);
        }

        private static string ColumnLetters(int col)
        {
            return col <= 26 ? ((char)('A' + col - 1)).ToString() : ColumnLetters((col - 1) / 26) + (char)('A' + (col - 1) % 26);
        }

        /// <summary>
        /// The cells, row by row.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            for (int r = Row; r < Row + RowCount; r++)
                for (int c = Column; c < Column + ColumnCount; c++)
                    yield return _sheet.Cell(r, c);
        }

        /// <summary>
        /// Keeps the list that Add was given, in Formula1.
        /// </summary>
        public class CellValidation : Validation
        {
            public XlDVType Type { get; private set; }
            public object Formula1 { get; private set; }

            public void Add(XlDVType Type, object AlertStyle, object Operator, object Formula1, object Formula2)
            {
                this.Type = Type;
                this.Formula1 = Formula1;
            }

            public void Delete()
            {
                Formula1 = null;
            }

            public bool IgnoreBlank { get; set; }
            public bool InCellDropdown { get; set; }
            public string ErrorMessage { get; set; }
            public string ErrorTitle { get; set; }
            public string InputMessage { get; set; }
            public string InputTitle { get; set; }
            public bool ShowError { get; set; }
            public bool ShowInput { get; set; }
        }
    }

    /// <summary>
    /// A cell's font; a block's font sets the fonts of all its cells.
    /// </summary>
    public class Font
    {
        private readonly IEnumerable<Font> _cells;
        private object _size, _bold, _italic;

        internal Font(IEnumerable<Font> cells)
        {
            _cells = cells;
        }

        public object Size
        {
            get { return _size; }
            set { _size = value; foreach (Font f in _cells) f.Size = value; }
        }

        public object Bold
        {
            get { return _bold; }
            set { _bold = value; foreach (Font f in _cells) f.Bold = value; }
        }

        public object Italic
        {
            get { return _italic; }
            set { _italic = value; foreach (Font f in _cells) f.Italic = value; }
        }
    }

    /// <summary>
    /// A cell's fill; a block's fill sets the fills of all its cells.
    /// </summary>
    public class Interior
    {
        private readonly IEnumerable<Interior> _cells;
        private object _color;

        internal Interior(IEnumerable<Interior> cells)
        {
            _cells = cells;
        }

        public object Color
        {
            get { return _color; }
            set { _color = value; foreach (Interior i in _cells) i.Color = value; }
        }
    }

    public class Shape
    {
        public string Name { get; set; }
        public XlPlacement Placement { get; set; }
        public TextFrame TextFrame { get; } = new ShapeTextFrame();
        public string OnAction { get; set; }
        public Microsoft.Office.Core.FillFormat Fill { get; } = new Microsoft.Office.Core.FillFormat();

        private class ShapeTextFrame : TextFrame
        {
            private readonly Characters _characters = new Characters();

            public Characters Characters(object Start, object Length)
            {
                return _characters;
            }

            public XlHAlign HorizontalAlignment { get; set; }
            public XlVAlign VerticalAlignment { get; set; }
        }
    }

    public class Characters
    {
        public string Caption { get; set; }
    }

    public enum Constants
    {
        xlCenter = -4108,
        xlRight = -4152,
    }
}
