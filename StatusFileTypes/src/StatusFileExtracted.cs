/*
 * Holds status values derived from the other status sections and prepares them for display and XML
 * output. The constructor stores references to the general, cassette, previous-job, current-job,
 * queue and machine objects in fields. It runs no parse step of its own, so its keyword values
 * live only in the inherited _keys. ValidateTypedData rewrites the typed keywords in place, and
 * the two Write methods emit the schema and the content from that same key set.
 */
using System;
using System.Text;
using System.IO;

namespace StatusFileTypes
{
    //----------------------------------------------------------------------
    // StatusFileExtracted
    //
    // Additional information extracted from merged decription
    
    public partial class StatusFileExtracted : StatusFileObject
    {

        /// <summary>
        /// Keywords that ValidateTypedData reformats as date-times, durations and fixed-point
        /// numbers; only the date-time and float lists are passed on to DumpSchema and
        /// DumpXmlContent.
        /// </summary>
        private static readonly string[] _dateTimeKeywords =
	{
            "startTimeRaw"};

        private static readonly string[] _timeKeywords =
	{
            "timeRemaining"};

        private static readonly string[] _floatKeywords =
	{
            "modelMatlTotalPart",
            "supportMatlTotalPart",
            "modelMatlRemainingPart",
	        "supportMatlRemainingPart",
            "modelMatlRemainingSpool",
	        "supportMatlRemainingSpool"};

        private StatusFileGeneral _general;
        private StatusFileCassette _cassette;
        private StatusFilePreviousJob _previousjob;
        private StatusFileCurrentJob _currentjob;
        private StatusFileQueue _queue;
        private StatusFileMachine _machine;


        public StatusFileExtracted(StatusFileGeneral genObj,
                                   StatusFileCassette casObj,
                                   StatusFilePreviousJob prevjobObj,
                                   StatusFileCurrentJob curjobObj,
                                   StatusFileQueue queueObj,
                                   StatusFileMachine machineObj)
        {
            // Set to true only after every assignment succeeds, so the finally block disposes the
            // base object only when an exception leaves the try block early.
            bool need_dispose = false;

            try
            {
                _general = genObj;
                _cassette = casObj;
                _previousjob = prevjobObj;
                _currentjob = curjobObj;
                _queue = queueObj;
                _machine = machineObj;

                need_dispose = true;

            }
            finally
            {
                if (!need_dispose)
                {
                    base.Dispose(true);
                }
            }
        }

        private void clear()
        {
        }

        public override void ValidateTypedData(string DisplayUnits)
        {
            FormatDateTime(_dateTimeKeywords);
            FormatTime(_timeKeywords);
            // The F6 format requests six decimal places for each listed material amount.
            FormatFloat(_floatKeywords, "F6");

        }

        public override void WriteXmlSchema(StreamWriter iostream)
        {
            DumpSchema(_keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }
        public override void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("extractedStatus");
            sb.AppendLine(base.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Exact, case-sensitive match against seven state names; any other text, including the
        /// same names in different case, returns false, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        private bool isBuildingState(string modelerState)
        {
            if (modelerState.Equals("Building")
             || modelerState.Equals("Pause")
             || modelerState.Equals("Part Done")
             || modelerState.Equals("Pending Start")
             || modelerState.Equals("Auto Changeover")
             || modelerState.Equals("CoolDown")
             || modelerState.Equals("Out of Material"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits whole seconds into hours and leftover minutes and drops the remaining seconds:
        /// 3725 gives 1 hour and (3725 - 3600) / 60 = 2 minutes, so "1 hr 2 min"; 59 gives "0 min";
        /// zero or negative input returns an empty string.
        /// </summary>
        private string ComputeHourMinString(int seconds)
        {
            int hours;
            string timeString = "";

            if (seconds > 0)
            {
                hours = seconds / 3600;
                int minutes = (seconds - (hours * 3600)) / 60;

                if (hours <= 0)
                {
                    timeString = string.Format("{0} min", minutes);
                }
                else
                {
                    timeString = string.Format("{0} hr {1} min", hours, minutes);
                }
            }
            return timeString;

        }

        /// <summary>
        /// With disposing true, the base is disposed in a finally block so it still runs if cleanup
        /// placed in the empty try throws; otherwise only base.Dispose(false) runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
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
