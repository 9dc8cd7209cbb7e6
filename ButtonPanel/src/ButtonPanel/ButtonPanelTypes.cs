using System;

namespace ButtonPanel
{
	/// <summary>
	/// What the next processing starts from: Stl, Supports and Slices name the
	/// first step an option change undid; the others the kind of file set.
	/// </summary>
	public enum PrintSource
	{
		/// <summary>
		/// Handed to STLProcessStartedEvent. The control's constructor and its StlPath setter reset
		/// it to NewSTLPrint.
		/// </summary>
		Stl = 0,
		Supports,
		Slices,
		SectionPart,
		NewSTLPrint,
		STLNextFileSet,
		STLOpenPrint,
		STLGenericFileSet
	}

	/// <summary>
	/// Where a processed part goes: only into its CMB file, or on to the printer.
	/// </summary>
	public enum PrintDestination
	{
		PrintToFile = 0,
		PrintToModeler
	}

	/// <summary>
	/// The screen the button panel serves: the STL options or the pack.
	/// </summary>
	public enum CommandContext
	{
		StlOpt = 0,
		PackOpt
	}

	/// <summary>
	/// The pack buttons, handed to PrinterPackingEvent.
	/// </summary>
	public enum PackOperation
	{
		Download = 0,
		Schedule,
		Clear
	}

	/// <summary>
	/// Engine commands sent through ButtonPanelControl.nonBlockingCommand.
	/// </summary>
	public class TclCommand
	{
		/// <summary>
		/// The engine a command goes to: Printer = admindll, Spdq = spdqdll.
		/// </summary>
		public enum Destination
		{
			Printer = 0,
			Spdq
		}
	}

	/// <summary>
	/// Arguments of STLProcessCompleteEvent; a handler that records the part
	/// sets PartSummaryInfoID (-1 = none), which Add to Pack hands on.
	/// </summary>
	public class StlProcessCompleteEventArgs : EventArgs
	{
		private int _partSummaryInfoID;

		public StlProcessCompleteEventArgs()
		{
			// -1 means no part was recorded. processStl copies this value into the part ID that
			// Add to Pack passes on.
			_partSummaryInfoID = -1;
		}

		public int PartSummaryInfoID
		{
			get
			{
				return _partSummaryInfoID;
			}
			set
			{
				_partSummaryInfoID = value;
			}
		}
	}
}
