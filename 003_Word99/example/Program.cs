/*
 * Exercises Word99's tables, ranges and selections on a document "Hello world" with one three-row
 * table. It prints the row counts after adding and deleting rows, range containment after a text
 * change, and the text left after deleting a selection.
 */
namespace Word99
{
	using System;

	/// <summary>Drives Word99's interfaces the way a caller does, on the stand-in document from stubs/.</summary>
	internal static class Program
	{
		private static void Main()
		{
			var document = new Document("Hello world", 3);
			Table table = document.Tables.Item(1);
			Console.WriteLine("Rows: " + table.Rows.Count);

			object missing = Type.Missing;
			Row last = table.Rows.Add(ref missing);
			object first = table.Rows.Item(1);
			Row added = table.Rows.Add(ref first);
			Console.WriteLine("Rows after Add at the end and before row 1: " + table.Rows.Count);
			Console.WriteLine("New row is row 1: " + (table.Rows.Item(1) == added));

			Range range = document.Range(0, 5);
			range.Text = "Goodbye";
			Console.WriteLine("Range.Text: " + range.Text);
			Console.WriteLine("InRange of 0-10: " + range.InRange(document.Range(0, 10)));
			Console.WriteLine("InRange of 2-10: " + range.InRange(document.Range(2, 10)));

			last.Delete();
			Console.WriteLine("Rows after Delete of the last row: " + table.Rows.Count);

			// The text is now "Goodbye world", so 7 to 13 selects " world" and deleting it leaves
			// "Goodbye".
			Selection selection = document.Select(7, 13);
			object unit = Type.Missing, count = Type.Missing;
			Console.WriteLine("Selection.Delete of '" + selection.Range.Text + "': " + selection.Delete(ref unit, ref count));
			Console.WriteLine("Document text: " + document.Text);
		}
	}
}
