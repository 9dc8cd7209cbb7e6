namespace PrinterOptions
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// The processing options kept in the program's settings file between sessions.
	/// </summary>
	[Serializable]
	public class PrinterOptionSettings
	{
		public int StlUnitsIndex;
		/// <summary>
		/// OptionalField lets older settings files load; fields they lack come back null or 0.
		/// </summary>
		[OptionalField]
		public string SliceHeight;		// inches, as insight keeps it
		[OptionalField]
		public string PartInterior;		// insight's partInteriorStyle key
		[OptionalField]
		public string SupportFill;		// insight's supportType key
		[OptionalField]
		public int Copies;
	}
}
