/*
 * Declares dispatch-only COM interfaces for a document object model, so callers can walk from a
 * Tables collection to a table's rows and cells and read or replace range text. Every call goes
 * through IDispatch by its DispId, so member order in these declarations does not matter.
 */
namespace Word99
{
	using System.Runtime.InteropServices;

	#region Cell
	/// <summary>
	/// Cell and Columns declare no members, so references to them can only be held or passed on;
	/// nothing can be called through them.
	/// </summary>
	[ComImport()]
	[Guid("0002094E-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	internal interface Cell
	{
	}
	#endregion

	#region Columns
	[ComImport()]
	[Guid("0002094B-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	internal interface Columns
	{
	}
	#endregion

	#region Range
	[ComImport()]
	[Guid("0002095E-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	internal interface Range
	{
		[DispId(126)]
		bool InRange(Range Range);
		/// <summary>
		/// DispId 0 marks the default member, as it does for Item on Rows and Tables.
		/// </summary>
		[DispId(0)]
		string Text { get; set; }
	}
	#endregion
	 
	#region Row
	[ComImport()]
	[Guid("00020950-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	internal interface Row
	{
		[DispId(200)]
		void Delete();
	}
	#endregion
	 
	#region Rows
	[ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("0002094C-0000-0000-C000-000000000046")]
	internal interface Rows
	{
		/// <summary>
		/// The ref object argument is marshalled as a by-reference VARIANT.
		/// </summary>
		[DispId(100)]
		Row Add(ref object BeforeRow);
		[DispId(0)]
		Row Item(int Index);
		[DispId(2)]
		int Count { get; }
	}

	#endregion

	#region Selection
	[ComImport()]
	[Guid("00020975-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	internal interface Selection
	{
		[DispId(127)]
		int Delete(ref object Unit, ref object Count);
		[DispId(400)]
		Range Range { get; }
	}
	#endregion

	#region Table
	[ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("00020951-0000-0000-C000-000000000046")]
	internal interface Table
	{
		[DispId(17)]
		Cell Cell(int Row, int Column);
		[DispId(100)]
		Columns Columns { get; }
		[DispId(101)]
		Rows Rows { get; }
	}
	
	#endregion

	#region Tables
	[ComImport()]
	[Guid("0002094D-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	internal interface Tables
	{
		[DispId(0)]
		Table Item(int Index);
	}
	#endregion

}
