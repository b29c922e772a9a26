// Stand-in for Microsoft Word's interop assembly (Microsoft.Office.Interop.Word). Word is a host
// program and is not rebuilt here: this plain version holds only the members that the two exports
// of the program call. A document is the template's text; a bookmark is its name in brackets
// ("[Kunde_Firma]") in that text; setting a range's Text puts the value in its place; a table's
// cells are written as lines of tab-separated text; SaveAs writes the text to the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatDocument = 0 }

    public enum WdColor { wdColorBlue = 16711680, wdColorPaleBlue = 16764057 }

    public abstract class _Application
    {
        public Application Application => (Application)this;
        public abstract void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface _Document
    {
        void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles);
    }

    public class Application : _Application
    {
        public Application() { Documents = new Documents(this); }
        public Documents Documents { get; }
        /// <summary>
        /// Setting Visible has no effect in this stub, while in Word it shows or hides the
        /// application window.
        /// </summary>
        public bool Visible { get; set; }
        public Document ActiveDocument { get; internal set; }
        /// <summary>
        /// This stub only forgets the documents and ignores its arguments, unlike Word, which ends
        /// the application and handles unsaved changes as SaveChanges says.
        /// </summary>
        public override void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { Documents.Clear(); ActiveDocument = null; }
    }

    public class Documents : List<Document>
    {
        private readonly Application word;
        internal Documents(Application word) { this.word = word; }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            // The template is read as UTF-8 text and the other three arguments are ignored,
            // whereas Word opens the template as a document file.
            var doc = new Document(word, File.ReadAllText((string)Template, Encoding.UTF8));
            Add(doc);
            word.ActiveDocument = doc;
            return doc;
        }
    }

    public class Document : _Document
    {
        private readonly Application word;
        internal StringBuilder Text;

        internal Document(Application word, string text)
        {
            this.word = word;
            Text = new StringBuilder(text);
            Bookmarks = new Bookmarks(this);
            Tables = new Tables();
        }

        public Bookmarks Bookmarks { get; }
        public Tables Tables { get; }
        public void Activate() { word.ActiveDocument = this; }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles)
        {
            // FileFormat and the remaining arguments are ignored in this stub, while Word saves in
            // the given format.
            File.WriteAllText((string)FileName, Text.ToString(), Encoding.UTF8);
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles,
            ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter)
        {
            SaveAs(ref FileName, ref FileFormat, ref LockComments, ref Password, ref AddToRecentFiles);
        }
    }

    public class Bookmarks
    {
        private readonly Document doc;
        internal Bookmarks(Document doc) { this.doc = doc; }

        public bool Exists(string Name) => doc.Text.ToString().Contains("[" + Name + "]");

        public Bookmark Item(ref object Index)
        {
            string mark = "[" + Index + "]";
            int start = doc.Text.ToString().IndexOf(mark, StringComparison.Ordinal);
            // A missing bookmark throws ArgumentException in this stub, where Word raises a
            // COMException.
            if (start < 0) throw new ArgumentException("Bookmark not found: " + Index);
            return new Bookmark { Range = new Range(doc, start, start + mark.Length) };
        }
    }

    public class Bookmark
    {
        public Range Range { get; internal set; }
    }

    public class Range
    {
        private readonly Document doc;
        private readonly int start;
        private int end;

        internal Range(Document doc, int start, int end) { this.doc = doc; this.start = start; this.end = end; }

        public string Text
        {
            get => doc.Text.ToString(start, end - start);
            set
            {
                doc.Text.Remove(start, end - start).Insert(start, value ?? "");
                end = start + (value ?? "").Length;
            }
        }

        /// <summary>
        /// Font, InlineShape scaling, Shading, Width and Borders only store values in this stub and
        /// change nothing in the text, unlike Word's formatting.
        /// </summary>
        public Font Font { get; } = new Font();
        public InlineShapes InlineShapes => new InlineShapes(this);
    }

    public class Font
    {
        public int Bold { get; set; }
        public float Size { get; set; }
        public WdColor Color { get; set; }
    }

    public class InlineShapes
    {
        private readonly Range range;
        internal InlineShapes(Range range) { this.range = range; }

        // The picture is named in the text where it stands.
        public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            range.Text = "[Bild: " + Path.GetFileName(FileName.Replace('\\', '/')) + "]";
            return new InlineShape();
        }
    }

    public class InlineShape
    {
        public float ScaleHeight { get; set; }
        public float ScaleWidth { get; set; }
    }

    public class Tables
    {
        public Table Add(Range Range, int NumRows, int NumColumns) => new Table(Range, NumRows, NumColumns);
    }

    public class Table
    {
        private readonly Range range;
        private readonly Cell[,] cells;

        internal Table(Range range, int rows, int columns)
        {
            this.range = range;
            cells = new Cell[rows, columns];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    cells[r, c] = new Cell(this);
            Render();
        }

        public Borders Borders { get; } = new Borders();

        public Cell Cell(int Row, int Column) => cells[Row - 1, Column - 1];

        // The table stands in its range as one line a row, its cells parted by tabs.
        internal void Render()
        {
            var lines = Enumerable.Range(0, cells.GetLength(0))
                .Select(r => string.Join("\t", Enumerable.Range(0, cells.GetLength(1)).Select(c => cells[r, c].Text)));
            range.Text = string.Join("\n", lines);
        }
    }

    public class Cell
    {
        private readonly Table table;
        internal Cell(Table table) { this.table = table; Range = new CellRange(this); }
        internal string Text = "";
        public CellRange Range { get; }
        public Shading Shading { get; } = new Shading();
        public float Width { get; set; }
        internal void Changed() => table.Render();
    }

    public class CellRange
    {
        private readonly Cell cell;
        internal CellRange(Cell cell) { this.cell = cell; }
        public string Text { get => cell.Text; set { cell.Text = value ?? ""; cell.Changed(); } }
        public Font Font { get; } = new Font();
    }

    public class Shading
    {
        public WdColor BackgroundPatternColor { get; set; }
    }

    public class Borders
    {
        public int Enable { get; set; }
    }
}
