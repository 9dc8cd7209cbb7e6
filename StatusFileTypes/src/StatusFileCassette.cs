/*
 * Wraps a cassette block as one spool object per brace-delimited entry, and passes validation, the
 * text dump and XML output on to those spools. The list base constructor fills _sElementArray
 * before this constructor turns each entry into a spool, and each spool parses its own keyword
 * pairs. TallyActiveMaterials splits the spool array into halves. It picks one material name per
 * half and sums that name's remaining amount.
 */
using System;
using System.Text;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace StatusFileTypes
{
	public class StatusFileCassette : StatusFileListObject
	{
		/// <summary>
		/// Holds one spool per brace group, in input order. Dispose sets it to null; every method
		/// below checks for that except TallyActiveMaterials.
		/// </summary>
		private StatusFileSpool[] _spools;

		public StatusFileCassette(string objBody) : base(objBody)
		{
		    // Stays false if any spool constructor throws, so the finally block releases the base
		    // state before the exception propagates.
		    bool iArg = false;
		    try
		    {
		        int length = _sElementArray.Length;
		        _spools = new StatusFileSpool[length];
                for (int i = 0; i < length; i++)
                {
                    _spools[i] = new StatusFileSpool(_sElementArray[i]);
                }
                iArg = true;
		    }
		    finally
            {
                if (!iArg)
                {
                    base.Dispose(true);
                }
            }

		}

        public override string ToString()
        {
            if (_spools == null) return "";
            var builder = new StringBuilder();
            builder.AppendLine("machineStatus(cassette)");
            StatusFileSpool[] spoolArray = _spools;
            for (int i = 0; i < spoolArray.Length; i++)
            {
                StatusFileSpool spool = spoolArray[i];
                builder.AppendLine(spool.ToString());
            }
            return builder.ToString();
		}

		public override void ValidateTypedData(string DisplayUnits)
		{
			if (_spools != null)
			{
				for (int i = 0; i < _spools.Length; i++)
				{
					_spools[i].ValidateTypedData(DisplayUnits);
				}
			}
		}

		public override void WriteXmlSchema(System.IO.StreamWriter iostream)
		{
			// The schema comes only from the first spool's keys, so that spool's attribute set
			// describes every spool. Nothing is written when there are no spools.
			if ((_spools != null) && (_spools.Length > 0))
			{
				_spools[0].WriteXmlSchema(iostream);
			}
		}

		public override void WriteXmlContent(string sElement, System.IO.StreamWriter iostream)
		{
			if ((_spools != null) && (_spools.Length > 0))
			{
				iostream.WriteLine(string.Format("<{0}>", sElement));
				StatusFileSpool[] spoolArray = _spools;
				for (int i = 0; i < spoolArray.Length; i++)
				{
					StatusFileSpool spool = spoolArray[i];
					// Each child element takes the container name minus its last character, so
					// "spools" gives "spool" children inside <spools>.
					spool.WriteXmlContent(sElement.Substring(0, sElement.Length - 1), iostream);
				}
				iostream.WriteLine(string.Format("</{0}>", sElement));
			}
		}

		/// <summary>
		/// Indices below Length / 2 feed the model outputs and the rest feed the support outputs,
		/// so 5 spools give 2 model and 3 support. Both volume arguments must point to writable
		/// doubles, and _spools must not have been cleared by Dispose.
		/// </summary>
		public unsafe void TallyActiveMaterials(ref string modelMatlName, double* modelMatlVol, ref string supportMatlName, double* supportMatlVol)
		{
			int spoolCount = this._spools.Length;
			int half = spoolCount / 2;
			string modelActive = "";
			string modelLoaded = "";
			for (int i = 0; i < half; i++)
			{
				// A later active spool overwrites an earlier one, so the last active spool in the
				// half wins. Status matching ignores case.
				if (this._spools[i].ValueByName("status").ToLower().Equals("active"))
				{
					modelActive = this._spools[i].ValueByName("name");
				}
				else if (this._spools[i].ValueByName("status").ToLower().Equals("loaded") || this._spools[i].ValueByName("status").ToLower().Equals("idle"))
				{
					// Only the first loaded or idle spool is kept, as the fallback when no spool
					// is active.
					if (modelLoaded.Equals(""))
					{
						modelLoaded = this._spools[i].ValueByName("name");
					}
				}
			}
			if (modelActive.Equals("") && !modelLoaded.Equals(""))
			{
				modelActive = modelLoaded;
			}
			// The last fallback is spool 0's name unless it is empty or "?". If that fails too,
			// the name stays empty.
			if (modelActive.Equals("") && (spoolCount > 0))
			{
				string firstModelName = this._spools[0].ValueByName("name");
				if (!firstModelName.Equals("") && !firstModelName.Equals("?"))
				{
					modelActive = firstModelName;
				}
			}
			modelMatlName = modelActive;
			*modelMatlVol = 0.0;
			for (int i = 0; i < half; i++)
			{
				double remaining = this._spools[i].DoubleValueByName("remainingMatl");
				// Adds up every spool in the half whose name matches the chosen one and whose
				// remaining amount is positive. For example, two matching spools with 40 and 25
				// give 65.
				if ((remaining > 0.0) && modelMatlName.Equals(this._spools[i].ValueByName("name")))
				{
					*modelMatlVol += remaining;
				}
			}
			string supportActive = "";
			string supportLoaded = "";
			for (int i = half; i < spoolCount; i++)
			{
				if (this._spools[i].ValueByName("status").ToLower().Equals("active"))
				{
					supportActive = this._spools[i].ValueByName("name");
				}
				else if (this._spools[i].ValueByName("status").ToLower().Equals("loaded") || this._spools[i].ValueByName("status").ToLower().Equals("idle"))
				{
					if (supportLoaded.Equals(""))
					{
						supportLoaded = this._spools[i].ValueByName("name");
					}
				}
			}
			if (supportActive.Equals("") && !supportLoaded.Equals(""))
			{
				supportActive = supportLoaded;
			}
			// Same fallback as the model half, using the first support spool at index half.
			if (supportActive.Equals("") && (half < spoolCount))
			{
				string firstSupportName = this._spools[half].ValueByName("name");
				if (!firstSupportName.Equals("") && !firstSupportName.Equals("?"))
				{
					supportActive = firstSupportName;
				}
			}
			supportMatlName = supportActive;
			*supportMatlVol = 0.0;
			for (int i = half; i < spoolCount; i++)
			{
				double remaining = this._spools[i].DoubleValueByName("remainingMatl");
				if ((remaining > 0.0) && supportMatlName.Equals(this._spools[i].ValueByName("name")))
				{
					*supportMatlVol += remaining;
				}
			}
		}

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            // With true, the spool array is cleared and then the base state is released. With
            // false, the call only goes on to the base.
            if (t)
            {
                try
                {
                    _spools = null;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
