// Stand-in for a word-processor document: there is no COM here. It implements Word99's interfaces
// in memory, with the behaviour their doc comments state (Item one-based, Add before the given row
// or at the end, Delete removing the row), over a plain text for Range and Selection.
namespace Word99
{
	using System;
	using System.Collections.Generic;

	internal class Document : Tables
	{
		private readonly List<Table> tables = new List<Table>();

		internal string Text;

		public Document(string text, params int[] rowCounts)
		{
			Text = text;
			foreach (int rowCount in rowCounts)
				tables.Add(new MemoryTable(rowCount));
		}

		public Tables Tables { get { return this; } }

		public Table Item(int Index) { return tables[Index - 1]; }

		public Range Range(int start, int end) { return new MemoryRange(this, start, end); }

		public Selection Select(int start, int end) { return new MemorySelection(new MemoryRange(this, start, end)); }
	}

	internal class MemoryTable : Table
	{
		private readonly MemoryRows rows = new MemoryRows();

		public MemoryTable(int rowCount)
		{
			for (int i = 0; i < rowCount; i++)
				rows.List.Add(new MemoryRow(rows));
		}

		public Cell Cell(int Row, int Column) { throw new NotSupportedException(); }

		public Columns Columns { get { throw new NotSupportedException(); } }

		public Rows Rows { get { return rows; } }
	}

	internal class MemoryRows : Rows
	{
		internal readonly List<Row> List = new List<Row>();

		public Row Add(ref object BeforeRow)
		{
			var row = new MemoryRow(this);
			List.Insert(BeforeRow == Type.Missing ? List.Count : List.IndexOf((Row)BeforeRow), row);
			return row;
		}

		public Row Item(int Index) { return List[Index - 1]; }

		public int Count { get { return List.Count; } }
	}

	internal class MemoryRow : Row
	{
		private readonly MemoryRows rows;

		public MemoryRow(MemoryRows rows) { this.rows = rows; }

		public void Delete() { rows.List.Remove(this); }
	}

	internal class MemoryRange : Range
	{
		private readonly Document document;
		private readonly int start;
		private int end;

		public MemoryRange(Document document, int start, int end)
		{
			this.document = document;
			this.start = start;
			this.end = end;
		}

		public bool InRange(Range Range)
		{
			var other = (MemoryRange)Range;
			return start >= other.start && end <= other.end;
		}

		public string Text
		{
			get { return document.Text.Substring(start, end - start); }
			set
			{
				document.Text = document.Text.Remove(start, end - start).Insert(start, value);
				end = start + value.Length;
			}
		}
	}

	internal class MemorySelection : Selection
	{
		public MemorySelection(Range range) { Range = range; }

		/// <summary>Deletes the selected text; returns 0 when nothing is selected.</summary>
		public int Delete(ref object Unit, ref object Count)
		{
			if (Range.Text.Length == 0)
				return 0;
			Range.Text = "";
			return 1;
		}

		public Range Range { get; private set; }
	}
}
