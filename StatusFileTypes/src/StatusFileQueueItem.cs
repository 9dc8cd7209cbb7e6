/*
 * Represents one display row of the queue. StatusFileQueue.PopulateQueue fills it key by key
 * through AddKey and SetKey, and InitKeys gives it an empty key set when only a schema is needed.
 * ValidateTypedData converts the material amounts to the requested display units and then
 * reformats dates, durations and amounts in place before the row is written as XML.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using StatusFileTypes;
using System.Globalization;


namespace StatusFileTypes
{
    //----------------------------------------------------------------------
    // StatusFileQueueItem
    //
    // A holder class for a single machine.statue(queue) update


    public class StatusFileQueueItem : StatusFileObject
    {
        /// <summary>
        /// submitTime and completetime are formatted as date-times and estimatedBuildTime as a
        /// duration; the four material keys are converted as volumes and also formatted as floats.
        /// </summary>
        private static readonly string[] _dateTimeKeywords =
	{
            "submitTime",
            "completetime" };

        private static readonly string[] _timeKeywords =
	{
            "estimatedBuildTime"};

        private static readonly string[] _floatKeywords =
	    {
        "partTotalMatl",
        "supportTotalMatl",
        "remainingPart",
	    "remainingSupport"};

        private static readonly string[] _volumeKeywords =
    {
        "partTotalMatl",
        "supportTotalMatl",
        "remainingPart",
        "remainingSupport" };


        /// <summary>
        /// Starts with no keys; callers add them through AddKey or InitKeys.
        /// </summary>
        public StatusFileQueueItem()
        {

        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  Queue Item");
            sb.AppendLine(base.ToString());
            return sb.ToString();
        }

        public override void ValidateTypedData(string DisplayUnits)
        {
            // Volume conversion runs before FormatFloat, so the three-decimal formatting applies
            // to the converted value. A value that does not parse as an invariant-culture number
            // is left unconverted.
            foreach (string s in _volumeKeywords)
            {
                double val;
                if (double.TryParse(_keys.Get(s), System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out val))
                {
                    val = ConvertVolume(val, DisplayUnits);
                    _keys.Set(s, val.ToString(CultureInfo.InvariantCulture));
                }

            }
            FormatDateTime(_dateTimeKeywords);
            FormatTime(_timeKeywords);
            FormatFloat(_floatKeywords, "F3");


        }

        public override void WriteXmlSchema(StreamWriter iostream)
        {
            DumpSchema(_keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }

        public override void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }


        /// <summary>
        /// AddKey is used while a row is being built, and SetKey overwrites values that
        /// PopulateQueue has already added.
        /// </summary>
        public void AddKey(string key, string value)
        {
            _keys.Add(key, value);
        }

        public void SetKey(string key, string value)
        {
            _keys.Set(key, value);
        }

        /// <summary>
        /// Adds the same sixteen keys, all empty and in the same order, that PopulateQueue gives
        /// every row, so a schema written from a blank row matches one written from a filled row.
        /// </summary>
        public void InitKeys()
        {
            _keys.Add("jobName", "");
            _keys.Add("jobid", "");
            _keys.Add("warning", "");
            _keys.Add("owner", "");
            _keys.Add("submitTime", "");
            _keys.Add("estimatedBuildTime", "");
            _keys.Add("completetime", "");
            _keys.Add("partTip", "");
            _keys.Add("supportTip", "");
            _keys.Add("partMatlName", "");
            _keys.Add("supportMatlName", "");
            _keys.Add("partTotalMatl", "");
            _keys.Add("supportTotalMatl", "");
            _keys.Add("remainingPart", "");
            AddKey("remainingSupport", "");
            AddKey("pack", "");
        }
    }
}
