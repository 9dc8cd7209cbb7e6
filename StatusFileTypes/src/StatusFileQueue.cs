/*
 * Holds the job queue section and turns it into display rows. The constructor builds one
 * StatusFileJob per element that the base class split from the body. PopulateQueue combines those
 * jobs with the general and extracted status, and optionally the current job, into
 * StatusFileQueueItem rows that carry warnings, remaining material and estimated completion times.
 * ValidateTypedData, WriteXmlSchema and WriteXmlContent then work on those rows, so PopulateQueue
 * must run before content is written. The schema falls back to a blank row when no rows exist.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using StatusFileTypes;
using System.Diagnostics;
using System.Globalization;

namespace StatusFileTypes
{
    //----------------------------------------------------------------------
    // StatusFileQueue
    //
    // A holder class for a single machine.statue(queue) update

    public class StatusFileQueue : StatusFileListObject
    {
        /// <summary>
        /// Jobs parsed from the queue body in element order; stays null when the body has no
        /// elements.
        /// </summary>
        private StatusFileJob[] _queueJobs; //this gets written to XML file
        /// <summary>
        /// Built only by PopulateQueue: one row per queued job, plus a leading row for the current
        /// job when queueIndexAdjust is "1".
        /// </summary>
        StatusFileQueueItem[] _queueItems; //for display val, != null only when PopulateQueue is called

        public StatusFileQueue(string objBody)
            : base(objBody)
        {
            // Set true on both the empty and the filled path before leaving the try, so the
            // finally block disposes the base only when building a job throws.
            bool need_dispose = false;

            try
            {
                int jobcount = _sElementArray.Length;
                if (jobcount <= 0)
                {
                    need_dispose = true;
                    return;
                }
                _queueJobs = new StatusFileJob[jobcount];
                for (int i = 0; i < jobcount; i++)
                {
                    _queueJobs[i] = new StatusFileJob(_sElementArray[i]);
                }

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
            _queueJobs = null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("machineStatus(queue)");
            if (_queueJobs != null)
            {
                foreach (StatusFileJob j in _queueJobs)
                {
                    sb.AppendLine(j.ToString());
                }
            }
            sb.AppendLine("XML QueueItems");
            if (_queueItems != null)
            {
                foreach (StatusFileQueueItem item in _queueItems)
                {
                    sb.AppendLine(item.ToString());
                }
            }
            return sb.ToString();
        }

        public override void ValidateTypedData(string DisplayUnits)
        {
            // The arrays are read into locals for the null tests, and each loop is skipped while
            // its array is null, so rows are validated only once PopulateQueue has built them.
            StatusFileQueueItem[] tmp_queue_items = _queueItems;
            StatusFileJob[] tmp_queue_jobs = _queueJobs;

            if (tmp_queue_jobs != null)
            {
                for (int i = 0; i < _queueJobs.Length; i++)
                {
                    _queueJobs[i].ValidateTypedData(DisplayUnits);
                }
            }
            if (tmp_queue_items != null)
            {
                foreach (StatusFileQueueItem qi in _queueItems)
                {
                    qi.ValidateTypedData(DisplayUnits);
                }
            }
        }

        public override void WriteXmlSchema(StreamWriter iostream)
        {
            StatusFileQueueItem[] tmp_queue_items = _queueItems;

            // Uses the first row's keys as the schema when rows exist; otherwise a blank row from
            // InitKeys supplies the same key set, so a schema is written even for an empty or
            // unpopulated queue.
            if (tmp_queue_items != null && tmp_queue_items.Length > 0)
            {
                tmp_queue_items[0].WriteXmlSchema(iostream);
            }
            else
            {
                StatusFileQueueItem tmp = new StatusFileQueueItem();
                tmp.InitKeys();
                tmp.WriteXmlSchema(iostream);
            }
        }

        public override void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            // Each row is written under the element name plus "Item", so "queue" gives a queue
            // element wrapping queueItem elements.
            string qtag = sElement + "Item";

            iostream.WriteLine(string.Format("<{0}>", sElement));
            // Requires PopulateQueue to have run first: while _queueItems is null, reading Length
            // throws NullReferenceException.
            StatusFileQueueItem[] tmp_queue_items = _queueItems;
            for (int i = 0; i < tmp_queue_items.Length; i++)
            {
                tmp_queue_items[i].WriteXmlContent(qtag, iostream);
            }
            iostream.WriteLine(string.Format("</{0}>", sElement));
        }



        /// <summary>
        /// Returns Success, or ParsingError when any step throws; rows assigned before the failure
        /// stay in _queueItems and later slots stay null.
        /// </summary>
        public StsFileStatus PopulateQueue(StatusFileGeneral generalObj, StatusFileExtracted extractedObj, StatusFileJob currentjobObj)
        {

            int i; 

            int queueindex = 0;
            StsFileStatus sfs = StsFileStatus.Success;
            StatusFileJob[] tmp_queue_jobs;

            try
            {
                string modelerType = generalObj.ValueByName("modelerType");
                // With queueIndexAdjust "1" the current job takes slot 0 and queued jobs shift up
                // one, so two queued jobs give [current, q0, q1]; otherwise they give [q0, q1]. A
                // null currentjobObj in that case makes the first ValueByName call throw, which
                // ends in ParsingError.
                if (extractedObj.ValueByName("queueIndexAdjust").Equals("1"))
                {
                    tmp_queue_jobs = new StatusFileJob[QueueLength + 1];
                    queueindex = 1;
                    tmp_queue_jobs[0] = currentjobObj;
                }
                else
                {
                    tmp_queue_jobs = new StatusFileJob[QueueLength];

                }

                //copy jobs from queue to joblist
                for (i = 0; i < QueueLength; i++)
                {
                    // When _queueJobs is null, QueueLength is 0 and nothing is copied, leaving
                    // only the current job if one was placed.
                    tmp_queue_jobs[i + queueindex] = _queueJobs[i];
                }
                //create StatusFileQueueItems based upon jobs list
                _queueItems = new StatusFileQueueItem[tmp_queue_jobs.Length];

                for (i = 0; i < tmp_queue_jobs.Length; i++)
                {
                    // Every row gets the same sixteen keys in the same order as InitKeys;
                    // completetime and the two remaining values start as placeholders that the
                    // second loop fills in, and warning keeps its empty value unless a warning is
                    // set.
                    _queueItems[i] = new StatusFileQueueItem();

                    //initialize all items with job data
                    _queueItems[i].AddKey("jobName", tmp_queue_jobs[i].ValueByName("jobName"));
                    _queueItems[i].AddKey("jobid", tmp_queue_jobs[i].ValueByName("jobid"));
                    _queueItems[i].AddKey("warning", "");
                    _queueItems[i].AddKey("owner", tmp_queue_jobs[i].ValueByName("owner"));
                    _queueItems[i].AddKey("submitTime", tmp_queue_jobs[i].ValueByName("submitTime"));
                    _queueItems[i].AddKey("estimatedBuildTime", tmp_queue_jobs[i].ValueByName("estimatedBuildTime"));
                    _queueItems[i].AddKey("completetime", "0");
                    _queueItems[i].AddKey("partTip", tmp_queue_jobs[i].ValueByName("partTip"));
                    _queueItems[i].AddKey("supportTip", tmp_queue_jobs[i].ValueByName("supportTip"));
                    _queueItems[i].AddKey("partMatlName", tmp_queue_jobs[i].ValueByName("partMatlName"));
                    _queueItems[i].AddKey("supportMatlName", tmp_queue_jobs[i].ValueByName("supportMatlName"));
                    _queueItems[i].AddKey("partTotalMatl", tmp_queue_jobs[i].ValueByName("partTotalMatl"));
                    _queueItems[i].AddKey("supportTotalMatl", tmp_queue_jobs[i].ValueByName("supportTotalMatl"));
                    _queueItems[i].AddKey("remainingPart", "0.0");
                    _queueItems[i].AddKey("remainingSupport", "0.0");

                    string pack = tmp_queue_jobs[i].ValueByName("pack");

                    // Normalizes the pack list: "a,b," becomes "a, b, ", Trim gives "a, b,", and
                    // TrimEnd drops the trailing comma, leaving "a, b".
                    pack = pack.Replace(",", ", ");
                    pack = pack.Replace("  ", " ").Trim();
                    char[] delimiter = new char[1] { ',' };
                    pack = pack.TrimEnd(delimiter);

                    _queueItems[i].AddKey("pack", pack);
                }
                //going to need to compare to something, calculate it up front
                string tipPart = generalObj.ValueByName("partTip");
                // Machine-side values are read once and compared against every row: installed tips
                // come from the general section, and material names and spool amounts come from
                // the extracted section.
                string tipSupport = generalObj.ValueByName("supportTip");
                string matlPart = extractedObj.ValueByName("modelMaterialName");
                string matlSupport = extractedObj.ValueByName("supportMaterialName");
                // Running totals of material required by the rows already processed, so each row
                // is checked against what is left after the rows ahead of it.
                double cumuPart = 0;
                double cumuSupport = 0;
                double spoolPart = extractedObj.DoubleValueByName("modelMatlRemainingSpool");
                double spoolSupport = extractedObj.DoubleValueByName("supportMatlRemainingSpool");

                // Offset from startTimeRaw to the completion of the current row; 0 means the first
                // row has not been timed yet.
                int time = 0;
                int serverTime = generalObj.IntValueByName("serverTime");

                // The model material name is mapped to a canonical name by prefix. The
                // modeler-type-specific mapping is tried only when none of the first three
                // prefixes match, and a name that matches nothing is used unchanged.
                string goodPartname = matlPart;
                if (matlPart.StartsWith("M30"))
                {
                    goodPartname = "ABS-M30";
                }
                else
                if (matlPart.StartsWith("PCABS"))
                {
                    goodPartname = "PC-ABS";
                }
                else
                if (matlPart.StartsWith("ULT_"))
                {
                    goodPartname = "ULT9085";
                }

                else if (modelerType.Equals("quantum"))
                {
                    if (matlPart.StartsWith("P401"))
                    {
                        goodPartname = "P400";
                    }
                    else if (matlPart.StartsWith("P501"))
                    {
                        goodPartname = "P500";
                    }
                }

                for (i = 0; i < _queueItems.Length; i++)
                {
                    StatusFileQueueItem queue_item = _queueItems[i];
                    StatusFileJob job_item = tmp_queue_jobs[i];
                    StringBuilder message = new StringBuilder();
                    //can we start this job?

                    string tmpPart = queue_item.ValueByName("partTip");
                    string tmpSupport = queue_item.ValueByName("supportTip");
                    string tmpmatlPart = queue_item.ValueByName("partMatlName");
                    // The tip and material-type checks below run only when
                    // Module1.isModelerPClassChar returns 0 for modelerType. A tip matches when
                    // the machine tip starts with the job tip, so an empty job tip always matches.
                    string tmpmatlSupport = queue_item.ValueByName("supportMatlName");

                    //quantum pclass cannot support most of these checks
                    if (Module1.isModelerPClassChar(modelerType) == 0)
                    {
                        //tip size
                        if (!tipPart.StartsWith(tmpPart))
                        {
                            message.AppendLine("Cannot start job: Model tip mismatch.");
                        }
                        if (!tipSupport.StartsWith(tmpSupport))
                        {
                            message.AppendLine("Cannot start job: Support tip mismatch.");
                        }

                        //material in cassette correct part
                        int stringsize = Math.Min(goodPartname.Length, tmpmatlPart.Length);

                        // The job's material name must be a prefix of the canonical name: with
                        // canonical "ABCDE", job "ABC" is compared with "ABC" and passes, while
                        // job "ABCDEF" is compared with "ABCDE" and fails. An empty job name
                        // always passes.
                        if (!tmpmatlPart.Equals(goodPartname.Substring(0, stringsize)))
                        {
                            message.AppendLine("Cannot start job: Model material type mismatch.");
                        }

                        // Uses the same prefix rule for support, against the extracted support
                        // name with no canonical mapping.
                        stringsize = Math.Min(matlSupport.Length, tmpmatlSupport.Length);
                        if (!tmpmatlSupport.Equals(matlSupport.Substring(0, stringsize)))
                        {
                            message.AppendLine("Cannot start job: Support material type mismatch.");
                        }
                    }

                    //still a safe check
                    if (spoolPart <= 0)
                    {
                        // The spool checks run for every modeler type and every row, since the
                        // spool amounts do not change between rows.
                        message.AppendLine("Cannot start job: Model material not ready.");
                    }

                    if (spoolSupport <= 0)
                    {
                        message.AppendLine("Cannot start job: Support material not ready.");
                    }

                    
                    double partConsumed = job_item.DoubleValueByName("partConsumed");
                    double supportConsumed = job_item.DoubleValueByName("supportConsumed");

                    // Material still needed is the job total minus what the job has already
                    // consumed, floored at zero, so a job that has consumed more than its total
                    // needs nothing.
                    double reqPart = Math.Max(queue_item.DoubleValueByName("partTotalMatl") - partConsumed, 0);
                    double reqSupport = Math.Max(queue_item.DoubleValueByName("supportTotalMatl") - supportConsumed, 0);

                    
                    // Depletion is checked only for rows with no earlier message, but every row's
                    // need is still added to the running totals below.
                    if (message.Length == 0)
                    {
                        //material in cassette used
                        if (reqPart + cumuPart > spoolPart)
                        {
                            // With a spool of 100 and rows needing 60 and then 50, the first row
                            // passes (60 + 0 <= 100) and the second fails (50 + 60 = 110 > 100).
                            message.AppendLine("Job cannot complete: Model material will be depleted before completion of job.");
                        }
                        if (reqSupport + cumuSupport > spoolSupport)
                        {
                            message.AppendLine("Job cannot complete: Support material will be depleted before completion of job.");
                        }

                    }


                    string warn = "";

                    // Warnings begin with a two-digit code and a colon: "02:Active" plus the
                    // messages for the current job in slot 0, "03:" plus the messages for any
                    // other row, and "01:Active" for a current job with no messages. Trim removes
                    // the newline that AppendLine leaves at the end.
                    if (message.Length > 0)
                    {
                        if ((i == 0) && (extractedObj.ValueByName("queueIndexAdjust").Equals("1")))
                        {
                            //the first item is the currentjob
                            warn = string.Format("02:Active\n{0}", message.ToString());
                        }
                        else
                        {
                            warn = string.Format("03:{0}", message.ToString());
                        }
                        warn = warn.Trim();
                    }
                    else if (i == 0)
                    {
                        if (extractedObj.ValueByName("queueIndexAdjust").Equals("1"))
                            warn = "01:Active";
                    }

                    if (warn.Length > 0)
                    {
                        queue_item.SetKey("warning", warn);
                    }

                    // For the current job, the job id is blanked when Module1.isModelerPClassChar
                    // returns non-zero for modelerType.
                    if (i == 0 && (extractedObj.ValueByName("queueIndexAdjust").Equals("1")))
                    {
                        if (Module1.isModelerPClassChar(modelerType) != 0)
                        {
                            queue_item.SetKey("jobid", "");
                        }
                    }

                    //
                    // This is where we determine amount of remaining material
                    //  it is not just what is in the spool initially,
                    //  but what has already been consumed by the current job and
                    //  earlier queue items
                    //

                    double remainPart = Math.Max(spoolPart - cumuPart - reqPart, 0);
                    // Remaining material after this row subtracts everything required so far,
                    // floored at zero. In the spool-100 case the first row leaves 40, and the
                    // second leaves max(100 - 60 - 50, 0) = 0.
                    cumuPart = reqPart + cumuPart;
                    // Stored in the invariant culture so the decimal point does not depend on the
                    // locale; StatusFileQueueItem.ValidateTypedData parses it back in the same
                    // culture.
                    queue_item.SetKey("remainingPart", remainPart.ToString(CultureInfo.InvariantCulture));

                    double remainSupport = Math.Max(spoolSupport - cumuSupport - reqSupport, 0);
                    cumuSupport = reqSupport + cumuSupport;
                    queue_item.SetKey("remainingSupport", remainSupport.ToString(CultureInfo.InvariantCulture));


                    int buildTime = queue_item.IntValueByName("estimatedBuildTime");
                    int starttime = extractedObj.IntValueByName("startTimeRaw");

                    // The first row completes at starttime + time, which equals serverTime +
                    // timeRemaining when time remains and serverTime otherwise. With serverTime
                    // 1000, startTimeRaw 400 and timeRemaining 300, time = 300 - 400 + 1000 = 900
                    // and completion is 1300. The first row's own estimatedBuildTime is not added.
                    if (time == 0)
                    {
                        int timeremains = extractedObj.IntValueByName("timeRemaining");
                        if (timeremains > 0)
                        {
                            time = timeremains - starttime + serverTime;
                        }
                        else
                        {
                            time = serverTime - starttime;
                        }
                        // Clamping to at least 1 puts the completion no earlier than starttime + 1
                        // and keeps time non-zero, so every later row takes the accumulating
                        // branch.
                        if (time < 1)
                        {
                            time = 1;
                        }
                    }
                    else
                    {
                        //later jobs finish after the ones ahead of them
                        time = time + buildTime;
                    }

                    // Later rows add their own build time: continuing the example, a next row with
                    // estimatedBuildTime 200 gives time 1100 and completes at 400 + 1100 = 1500.
                    int estimated_completion = starttime + time;

                    queue_item.SetKey("completetime", estimated_completion.ToString(CultureInfo.InvariantCulture));

                }

            }
            catch (Exception e)
            {
                // Any exception ends population for all remaining rows and is reported only
                // through the debug output and the ParsingError result.
                Debug.WriteLine(string.Format("MSNEW: Exception in StatusFileQueue.PopulateQueue: [{0}]", e.ToString()));
                sfs = StsFileStatus.ParsingError;
            }
            return sfs;
        }

        //Count all jobs in Queue
        public int QueueLength
        {
            // Counts only queued jobs, not the current job that PopulateQueue may prepend; returns
            // 0 when the queue body had no elements.
            get 
            {
                int ret = 0;

                StatusFileJob[] tmp_queue_jobs = _queueJobs;

                if (tmp_queue_jobs != null)
                {
                    ret = tmp_queue_jobs.Length;
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the first queued job, or null when there is none; the current job is never
        /// returned here.
        /// </summary>
        public StatusFileJob PendingJob()
        {
            StatusFileJob[] jobs = _queueJobs;

            if (jobs != null && jobs.Length > 0)
            {
                return jobs[0];
            } 
            return null;

        }

        /// <summary>
        /// Drops the job array reference inside the try so that base disposal in the finally still
        /// runs even if that step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    _queueJobs = null;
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
