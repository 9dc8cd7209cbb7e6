/*
 * Builds the ExtractedStatus key set from the parsed general block, the current job, the queue and
 * the cassette. The modelerStatus value decides whether job figures come from the job building or
 * from the next pending job. When no job applies, the part material totals stay zero. Numbers are
 * written with the invariant culture so they parse the same in any locale. Any exception is logged
 * and returned as ParsingError, and keys added before the failure stay in _keys.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace StatusFileTypes
{
    //----------------------------------------------------------------------
    // StatusFileExtracted.PopulateKeys
    //
    // Fills the extracted keys from the parsed status blocks; SaveXML writes
    // them as the ExtractedStatus element.

    public partial class StatusFileExtracted
    {
        /// <summary>
        /// Marked unsafe because TallyActiveMaterials returns the two volumes through pointers to
        /// locals.
        /// </summary>
        public unsafe StsFileStatus PopulateKeys(string modeler, string ip)
        {
            StsFileStatus sfs = StsFileStatus.Success;

            try
            {
                string modelerState = _general.ValueByName("modelerStatus");
                bool building = isBuildingState(modelerState);

                _keys.Add("currentModeler", modeler);
                _keys.Add("currentModelerIP", ip);
                _keys.Add("modelerState", modelerState);
                // statusExplanation starts out as the raw state text, the same value as
                // modelerState.
                _keys.Add("statusExplanation", modelerState);
                _keys.Add("controllerVersion", _general.ValueByName("controllerVersion"));

                //the job the material figures are for: the one building, else the next one in the queue
                StatusFileJob job = null;
                int elapsed = 0;
                int remaining = 0;
                if (building)
                {
                    job = _currentjob;
                    elapsed = _general.IntValueByName("elapsedBuildTime");
                    // These are seconds, clamped at zero for an overrun job. Estimate 5400 and
                    // elapsed 1800 give 3600, which the panel shows as 1:00; estimate 3600 and
                    // elapsed 4000 give 0, not -400.
                    remaining = Math.Max(_currentjob.IntValueByName("estimatedBuildTime") - elapsed, 0);
                    _keys.Add("partName", _currentjob.ValueByName("jobName"));
                }
                else
                {
                    if (_queue.QueueLength > 0)
                    {
                        job = _queue.PendingJob();
                    }
                    _keys.Add("partName", "");
                }

                // Elapsed time is stored already formatted, while remaining time stays raw
                // seconds.
                _keys.Add("jobElapsedTime", ComputeHourMinString(elapsed));
                _keys.Add("timeRemaining", remaining.ToString(CultureInfo.InvariantCulture));
                _keys.Add("startTimeRaw", _general.ValueByName("startTime"));
                //"1": row 0 of the queue display is the job building
                _keys.Add("queueIndexAdjust", building ? "1" : "0");

                string modelMatlName = "";
                string supportMatlName = "";
                double modelMatlVol = 0.0;
                double supportMatlVol = 0.0;
                // The pointers address stack locals, which need no pinning.
                _cassette.TallyActiveMaterials(ref modelMatlName, &modelMatlVol, ref supportMatlName, &supportMatlVol);

                _keys.Add("modelMaterialName", modelMatlName);
                _keys.Add("supportMaterialName", supportMatlName);
                _keys.Add("modelMatlRemainingSpool", modelMatlVol.ToString(CultureInfo.InvariantCulture));
                _keys.Add("supportMatlRemainingSpool", supportMatlVol.ToString(CultureInfo.InvariantCulture));

                double modelTotal = 0.0;
                double supportTotal = 0.0;
                double modelRemain = 0.0;
                double supportRemain = 0.0;
                if (job != null)
                {
                    modelTotal = job.DoubleValueByName("partTotalMatl");
                    supportTotal = job.DoubleValueByName("supportTotalMatl");
                    // Remaining part material is total less consumed, clamped at zero, so total
                    // 12.5 and consumed 13 give 0.
                    modelRemain = Math.Max(modelTotal - job.DoubleValueByName("partConsumed"), 0);
                    supportRemain = Math.Max(supportTotal - job.DoubleValueByName("supportConsumed"), 0);
                }
                _keys.Add("modelMatlTotalPart", modelTotal.ToString(CultureInfo.InvariantCulture));
                _keys.Add("supportMatlTotalPart", supportTotal.ToString(CultureInfo.InvariantCulture));
                _keys.Add("modelMatlRemainingPart", modelRemain.ToString(CultureInfo.InvariantCulture));
                _keys.Add("supportMatlRemainingPart", supportRemain.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                Debug.WriteLine(string.Format("MSNEW: Exception in StatusFileExtracted.PopulateKeys: [{0}]", e.ToString()));
                sfs = StsFileStatus.ParsingError;
            }
            return sfs;
        }
    }
}
