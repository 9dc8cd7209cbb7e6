/*
 * Keeps an ordered list of CmbInfo entries and manages them as one build job inside an envelope of
 * fixed width and height. New entries are checked against the target modeler and against the
 * settings taken from the first accepted entry. They are then given a footprint position that
 * clears the gutters, and can be shifted as a group. The list is written to a pack list file that
 * is handed to Module1.doSpdqCmd to merge the entries into one job file. An unchanged list and
 * comment reuse the last merged file. A merged job is envelope-checked again before
 * cmbUtil.sendCmb sends it to a modeler.
 */
namespace PackMethods
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using commonnet;
    using ModelServerTypes;

    public partial class PackMethod : IDisposable
    {
        /// <summary>
        /// Order matters: savePackList writes entries in this order, sendToModeler reports part ids
        /// in this order, and ReorderCmbList and RemovePart change it.
        /// </summary>
        public List<CmbInfo> _cmbList = new List<CmbInfo>();
        private int _cmbSequenceNum = 1;
        private double _cumulativeBuildTime = 0.0;
        private double _cumulativePartVolume = 0.0;
        private double _cumulativeSupportVolume = 0.0;
        /// <summary>
        /// Replaced by ImportSubjects; an empty ModelerName or ModelerIP makes isModelCompatible
        /// reject every entry.
        /// </summary>
        private ModelerInfo _modelerInfo = new ModelerInfo();
        /// <summary>
        /// Clearance kept between footprints in X and Y; jobsOverlap widens each existing footprint
        /// by these amounts and findJobLocation steps past them.
        /// </summary>
        private double _gutterX = 0.25;
        private double _gutterY = 0.25;
        /// <summary>
        /// Envelope size used by envelopeCheck, shiftAll centering and the SetEnvelopeSize command;
        /// printerDimensions replaces it.
        /// </summary>
        private double _envelopeHeight = 10.3;
        private double _envelopeWidth = 10.3;
        /// <summary>
        /// When true, findJobLocation staggers new parts diagonally instead of searching for a
        /// clear spot, jobFits may skip overlap tests, and later parts skip the build version
        /// check.
        /// </summary>
        private bool _unrestrictedPack = true;
        private bool _shift = false;
        private bool _packAtCenter = false;
        private bool _postAddMergeNeeded = false;
        private bool _allowAutoRotate = false;
        private int _selectionSource = 0;
        /// <summary>
        /// Offset applied to the next part in unrestricted placement; it grows by 1.0 per placed
        /// part and returns to 0 when the list becomes empty.
        /// </summary>
        private double _initialPackStagger = 0.0;
        /// <summary>
        /// Path of the last job that savePackFile tried to merge; findJobName returns it again when
        /// neither the list nor the comment has changed.
        /// </summary>
        private string _alreadyPacked = "";
        /// <summary>
        /// Path of the pack list written by the last savePackFile; deleting it and clearing this
        /// field makes the next findJobName merge again.
        /// </summary>
        private string _oldPackList = "";
        private string _packName = "";
        private string _cmbComment = "";
        private string _lastCmbComment = "";
        /// <summary>
        /// This field and the material, tip and build mode fields below are filled from the first
        /// accepted entry, and each later entry must match them.
        /// </summary>
        private double _packSliceHeight = 0.01;
        private string _packBuildMode = "";
        private string _packPartMaterial = "";
        private string _packPartTip = "";
        private string _packSupportMaterial = "";
        private string _packSupportTip = "";
        private RandDOptions _rndOptions = null;

        /// <summary>
        /// The handler returns true to reject an entry whose build version text does not contain
        /// this program's revision number.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool DisallowCmbPriorVersionHandler(string cmbSWVersion);

        public event DisallowCmbPriorVersionHandler DisallowCmbPriorVersionEvent;

        public PackMethod()
        {
        }

        /// <summary>
        /// Returns MissingCmb for an empty name; otherwise the addModelToGrid result, with the
        /// stale pack list removed on success so the next job name forces a fresh merge.
        /// </summary>
        public PackCompatInfo AddModelToPack(string cmbname, string originalName, int partID)
        {
            PackCompatInfo packInfo = new PackCompatInfo();
            this._postAddMergeNeeded = false;
            if (string.Compare(cmbname, "") == 0)
            {
                packInfo.PackStatus = PackErrorCode.MissingCmb;
                return packInfo;
            }
            CmbInfo cmbIn = new CmbInfo(cmbname, true, partID);
            cmbIn.originalPath = originalName;
            packInfo = this.addModelToGrid(cmbIn, false);
            if (packInfo.PackStatus != PackErrorCode.Success)
            {
                return packInfo;
            }
            this.resetListPck();
            packInfo.PackStatus = PackErrorCode.Success;
            return packInfo;
        }

        /// <summary>
        /// Copies the entry and strips all leading and trailing braces from packString; for example
        /// {{a}} becomes a, while a string with a brace at only one end is left as is.
        /// </summary>
        public CmbInfo DeepCopyCmb(CmbInfo info)
        {
            CmbInfo copy = new CmbInfo(info);
            string packString = copy.packString.ToString();
            if (packString.StartsWith("{") && packString.EndsWith("}"))
            {
                packString = packString.TrimStart(new char[] { '{' });
                packString = packString.TrimEnd(new char[] { '}' });
                copy.packString.Remove(0, copy.packString.Length);
                copy.packString.Append(packString.ToString());
            }
            // Dropping the saved pack list makes the next findJobName merge again instead of
            // reusing the previous job.
            if (File.Exists(this._oldPackList))
            {
                File.Delete(this._oldPackList);
            }
            this._oldPackList = "";
            return copy;
        }

        /// <summary>
        /// Moves the whole group to the envelope centre while placement is restricted. It then sets
        /// _unrestrictedPack to true whatever its earlier value was, and leaves _shift set to true.
        /// </summary>
        public void autoCenterJob()
        {
            this._initialPackStagger = 0.0;
            this._unrestrictedPack = false;
            this._shift = true;
            this.shiftAll("center");
            this._unrestrictedPack = true;
        }

        /// <summary>
        /// Wraps the box check and adds the size or coordinate that failed; for EnvelopeMaxX,
        /// CmbXSize holds the box's maximum X rather than a width.
        /// </summary>
        public PackCompatInfo envelopeCheck(CmbInfo cmbOut)
        {
            PackCompatInfo envInfo = new PackCompatInfo();
            envInfo.PackStatus = this.envelopeCheck(cmbOut.boundingBox);
            if (envInfo.PackStatus != PackErrorCode.Success)
            {
                if (envInfo.PackStatus == PackErrorCode.OutOfEnvelope)
                {
                    envInfo.CMBMismatch = true;
                    envInfo.CmbXSize = cmbOut.boundingBox[1, 0] - cmbOut.boundingBox[0, 0];
                    envInfo.CmbYSize = cmbOut.boundingBox[1, 1] - cmbOut.boundingBox[0, 1];
                }
                else if (envInfo.PackStatus == PackErrorCode.EnvelopeMinX)
                {
                    envInfo.CMBMismatch = true;
                    envInfo.CmbXSize = cmbOut.boundingBox[0, 0];
                }
                else if (envInfo.PackStatus == PackErrorCode.EnvelopeMaxX)
                {
                    envInfo.CMBMismatch = true;
                    envInfo.CmbXSize = cmbOut.boundingBox[1, 0];
                }
                else if (envInfo.PackStatus == PackErrorCode.EnvelopeMinY)
                {
                    envInfo.CMBMismatch = true;
                    envInfo.CmbYSize = cmbOut.boundingBox[0, 1];
                }
                else if (envInfo.PackStatus == PackErrorCode.EnvelopeMaxY)
                {
                    envInfo.CMBMismatch = true;
                    envInfo.CmbYSize = cmbOut.boundingBox[1, 1];
                }
            }
            return envInfo;
        }

        /// <summary>
        /// Box layout used throughout: row 0 is the minimum corner and row 1 the maximum, with
        /// columns X, Y, Z. Only the first failing side is returned, in the order minX, maxX, minY,
        /// maxY. Maxima get a 1E-05 tolerance: with width 10.3, an xmax of 10.300005 passes and
        /// 10.31 fails. Minima get no tolerance, so -0.0000001 fails.
        /// </summary>
        public PackErrorCode envelopeCheck(double[,] bbox)
        {
            double xmin = bbox[0, 0];
            double ymin = bbox[0, 1];
            double xmax = bbox[1, 0];
            double ymax = bbox[1, 1];
            if (xmin < 0.0)
            {
                return PackErrorCode.EnvelopeMinX;
            }
            if (xmax > (this._envelopeWidth + 1E-05))
            {
                return PackErrorCode.EnvelopeMaxX;
            }
            if (ymin < 0.0)
            {
                return PackErrorCode.EnvelopeMinY;
            }
            if (ymax > (this._envelopeHeight + 1E-05))
            {
                return PackErrorCode.EnvelopeMaxY;
            }
            return PackErrorCode.Success;
        }

        /// <summary>
        /// Without packing this is the first entry's own path, and it needs a non-empty list. With
        /// packing it reuses the last merged file when the list and comment are unchanged, and
        /// otherwise falls back to pack.cmb.gz in the temp directory. Backslashes are always
        /// returned as forward slashes.
        /// </summary>
        public string findJobName([MarshalAs(UnmanagedType.U1)] bool needPack, string mergeComment)
        {
            StringBuilder tempDirBuffer = new StringBuilder(0x200);
            // The interpreter's temp directory is read into a 512-character buffer; the pack list
            // and the fallback job file both go there.
            Module1.doSpdqCmd("set ::tempFileDir", tempDirBuffer, tempDirBuffer.Capacity);
            StringBuilder jobName = new StringBuilder();
            jobName.Append("");
            if (!needPack)
            {
                jobName.Append(this._cmbList[0].fullPath);
            }
            else
            {
                // No saved pack list means nothing to compare against, so jobName stays empty and
                // the fallback path is used.
                if (File.Exists(this._oldPackList))
                {
                    string newListName = Path.Combine(tempDirBuffer.ToString(), "newList.pck");
                    // savePackList opens with CreateNew, so newList.pck must not already exist; it
                    // is deleted again once the comparison is done.
                    this.savePackList(newListName);
                    StringBuilder compareResult = new StringBuilder(200);
                    StringBuilder compareCmd = new StringBuilder();
                    // Both paths are wrapped in braces and use forward slashes before they go to
                    // the interpreter's areFilesIdentical command.
                    compareCmd.AppendFormat("areFilesIdentical {{{0}}} {{{1}}}", this._oldPackList, newListName);
                    compareCmd.Replace('\\', '/');
                    Module1.doSpdqCmd(compareCmd.ToString(), compareResult, compareResult.Capacity);
                    // The reply only has to contain "true" somewhere. A different merge comment
                    // also forces a new merge, even when the lists match.
                    if ((compareResult.ToString().IndexOf("true") != -1) && string.Equals(this._lastCmbComment, mergeComment.ToString()))
                    {
                        jobName.Append(this._alreadyPacked);
                    }
                    else
                    {
                        StringBuilder packedDir = new StringBuilder();
                        packedDir.Append(Path.GetDirectoryName(this._alreadyPacked));
                        packedDir.Replace('\\', '/');
                        // The old merged file is deleted only when it sits in the temp directory;
                        // files the user saved elsewhere are kept.
                        if (string.Equals(packedDir.ToString(), tempDirBuffer.ToString()))
                        {
                            File.Delete(this._alreadyPacked.ToString());
                        }
                        jobName.Append("");
                    }
                    File.Delete(newListName.ToString());
                }
                // The reuse branch is the only step that can give jobName any text, so an empty
                // builder here means a fresh temp path is needed.
                if (jobName.Length <= 1)
                {
                    try
                    {
                        jobName.Append(Path.Combine(tempDirBuffer.ToString(), "pack.cmb.gz"));
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.findJobName, [{0}]", ex.ToString()));
                        return null;
                    }
                }
            }
            jobName.Replace('\\', '/');
            return jobName.ToString();
        }

        /// <summary>
        /// An index outside the list leaves the new 2x3 box all zeros; a valid index fills it from
        /// the entry's footprint.
        /// </summary>
        public double[,] BBoxAt(int partIndex)
        {
            double[,] source = new double[2, 3];
            if ((partIndex >= 0) && (partIndex < this._cmbList.Count))
            {
                CmbInfo info = this._cmbList[partIndex];
                BBox.CopyBox(source, info.footprintBbox);
            }
            return source;
        }

        /// <summary>
        /// Indices outside the list are ignored without any error.
        /// </summary>
        public void SetBBoxAt(int partIndex, double[,] boundingBox)
        {
            if ((partIndex >= 0) && (partIndex < this._cmbList.Count))
            {
                CmbInfo info = this._cmbList[partIndex];
                BBox.CopyBox(info.footprintBbox, boundingBox);
            }
        }

        /// <summary>
        /// Returns "none" for an index outside the list, the same text isModelCompatible stores for
        /// an empty build mode.
        /// </summary>
        public string BuildModeAt(int partIndex)
        {
            string str = "none";
            if ((partIndex >= 0) && (partIndex < this._cmbList.Count))
            {
                CmbInfo info = this._cmbList[partIndex];
                str = info.buildMode.ToString();
            }
            return str;
        }

        public int ModelNumberAt(int partIndex)
        {
            int modelNumber = 0;
            if ((partIndex >= 0) && (partIndex < this._cmbList.Count))
            {
                CmbInfo info = this._cmbList[partIndex];
                modelNumber = info.modelNumber;
            }
            return modelNumber;
        }

        public string FullPathAt(int partIndex)
        {
            string str = "";
            if ((partIndex >= 0) && (partIndex < this._cmbList.Count))
            {
                CmbInfo info = this._cmbList[partIndex];
                str = info.fullPath;
            }
            return str;
        }

        /// <summary>
        /// Returns null, not an empty list, for an index outside the list.
        /// </summary>
        public List<PointF[]> rotatedContourListAt(int partIndex)
        {
            if ((partIndex < 0) || (partIndex >= this._cmbList.Count))
            {
                return null;
            }
            return this._cmbList[partIndex].rotatedContourList;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool overlapAt(int partIndex)
        {
            if ((partIndex < 0) || (partIndex >= this._cmbList.Count))
            {
                return false;
            }
            CmbInfo info = this._cmbList[partIndex];
            return info.overlap;
        }

        /// <summary>
        /// Clears every overlap flag and lets Module1.PackCmbOverlapAll fill one slot per entry, in
        /// list order. Each non-zero slot marks its entry as overlapping. The result is the highest
        /// overlapping index, or -1 when none overlap or the list is empty.
        /// </summary>
        public int partsOverlap()
        {
            int i;
            for (i = 0; i < this._cmbList.Count; i++)
            {
                this._cmbList[i].overlap = false;
            }
            int[] partIdList = new int[this._cmbList.Count];
            int[] modelNumbers = new int[this._cmbList.Count];
            for (i = 0; i < modelNumbers.Length; i++)
            {
                modelNumbers[i] = this._cmbList[i].modelNumber;
            }
            Module1.PackCmbOverlapAll(partIdList.Length, modelNumbers, partIdList);
            int lastOverlap = -1;
            for (i = 0; i < partIdList.Length; i++)
            {
                if (partIdList[i] != 0)
                {
                    this._cmbList[i].overlap = true;
                    lastOverlap = i;
                }
            }
            return lastOverlap;
        }

        public int PartCount()
        {
            return this._cmbList.Count;
        }

        /// <summary>
        /// A single entry that is not rotated, has not moved and lies at non-negative coordinates
        /// can be used as the job directly. Any other case, or more than one entry, needs a merge.
        /// With nodeLocation (2,3) and currentLocation (2.004,3), both differences stay within
        /// 0.005 and no merge is needed for movement.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isMergeNeeded(PointF currentLocation)
        {
            double nodeX;
            double nodeY;
            bool flag = false;
            if (this._cmbList.Count < 1)
            {
                return false;
            }
            if (this._cmbList.Count > 1)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            CmbInfo info = this._cmbList[0];
            if (this._cmbList.Count != 1)
            {
                return flag;
            }
            if (info.rotateAngle != 0.0)
            {
                flag = true;
            }
            nodeX = info.nodeLocation.X;
            if (Math.Abs((float) (nodeX - currentLocation.X)) > 0.005)
            {
                flag = true;
            }
            nodeY = info.nodeLocation.Y;
            if (Math.Abs((float) (nodeY - currentLocation.Y)) > 0.005)
            {
                flag = true;
            }
            if ((info.footprintBbox[0, 0] < 0.0) || (info.footprintBbox[0, 1] < 0.0))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Exact, case-sensitive match on fullPath, so the same file given with different case or
        /// slashes is not seen as packed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPartPacked(string cmbPath)
        {
            int i;
            bool flag = false;
            for (i = 0; i < this._cmbList.Count; i++)
            {
                if (string.Compare(this._cmbList[i].fullPath.ToString(), cmbPath.ToString()) == 0)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Writes the chosen spot back into bbox and returns true, or returns false when nothing
        /// fits. The Z rows are always taken from the input box.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool findJobLocation(int id, double[,] bbox, List<CmbInfo> jobList)
        {
            double[,] candidate = new double[2, 3];
            double width = bbox[1, 0] - bbox[0, 0];
            double height = bbox[1, 1] - bbox[0, 1];
            candidate[0, 0] = 0.001;
            candidate[0, 1] = 0.001;
            candidate[0, 2] = bbox[0, 2];
            candidate[1, 0] = candidate[0, 0] + width;
            candidate[1, 1] = candidate[0, 1] + height;
            candidate[1, 2] = bbox[1, 2];
            // Unrestricted placement puts each part at (stagger, stagger) and checks only the
            // envelope. With stagger 0 the first part lands at (0,0) and the next at (1,1). If a
            // spot fails, the stagger drops to 0.001 and is tried once more; after that success it
            // becomes 1.001.
            if (this._unrestrictedPack)
            {
                candidate[0, 0] = this._initialPackStagger;
                candidate[1, 0] = candidate[0, 0] + width;
                candidate[0, 1] = this._initialPackStagger;
                candidate[1, 1] = candidate[0, 1] + height;
                if (this.jobFits(candidate, jobList, false) != PackErrorCode.Success)
                {
                    this._initialPackStagger = 0.001;
                    candidate[0, 0] = 0.001;
                    candidate[1, 0] = candidate[0, 0] + width;
                    candidate[0, 1] = this._initialPackStagger;
                    candidate[1, 1] = candidate[0, 1] + height;
                    if (this.jobFits(candidate, jobList, false) != PackErrorCode.Success)
                    {
                        return false;
                    }
                }
                BBox.CopyBox(bbox, candidate);
                this._initialPackStagger += 1.0;
                return true;
            }
            // The first restricted part goes to the envelope origin exactly and is placed only if
            // it fits there.
            if (jobList.Count == 0)
            {
                candidate[0, 0] = 0.0;
                candidate[0, 1] = 0.0;
                candidate[1, 0] = width + 0.0;
                candidate[1, 1] = height + 0.0;
                if (this.jobFits(candidate, jobList, true) == PackErrorCode.Success)
                {
                    BBox.CopyBox(bbox, candidate);
                    return true;
                }
                return false;
            }
            // Each existing footprint adds seven candidate corners, 0.005 beyond its gutter so
            // they fall outside jobsOverlap's strict test. For a footprint at (1,1)-(3,2) with
            // gutters of 0.25, the candidates are (0,0), (3.255,1), (1,2.255), (3.255,0),
            // (0,2.255), (0,1.255) and (1.255,0).
            PointF[] cornerPoints = new PointF[this._cmbList.Count * 7];
            int length = 0;
            for (int i = 0; i < jobList.Count; i++)
            {
                CmbInfo info = jobList[i];
                cornerPoints[length].X = 0f;
                cornerPoints[length++].Y = 0f;
                cornerPoints[length].X = (float) ((info.footprintBbox[1, 0] + this._gutterX) + 0.005);
                cornerPoints[length++].Y = (float) (info.footprintBbox[0, 1] + 0.0);
                cornerPoints[length].X = (float) (info.footprintBbox[0, 0] + 0.0);
                cornerPoints[length++].Y = (float) ((info.footprintBbox[1, 1] + this._gutterY) + 0.005);
                cornerPoints[length].X = (float) ((info.footprintBbox[1, 0] + this._gutterX) + 0.005);
                cornerPoints[length++].Y = 0f;
                cornerPoints[length].X = 0f;
                cornerPoints[length++].Y = (float) ((info.footprintBbox[1, 1] + this._gutterY) + 0.005);
                cornerPoints[length].X = 0f;
                cornerPoints[length++].Y = (float) ((info.footprintBbox[0, 1] + this._gutterY) + 0.005);
                cornerPoints[length].X = (float) ((info.footprintBbox[0, 0] + this._gutterX) + 0.005);
                cornerPoints[length++].Y = 0f;
            }
            // Only candidates that stay in the envelope and clear every gutter-widened footprint
            // are kept.
            List<BBox> list = new List<BBox>(length);
            int index = 0;
            while (index < length)
            {
                double[,] pointBox = new double[2, 3];
                pointBox[0, 0] = cornerPoints[index].X;
                pointBox[0, 1] = cornerPoints[index].Y;
                pointBox[0, 2] = bbox[0, 2];
                pointBox[1, 0] = pointBox[0, 0] + width;
                pointBox[1, 1] = pointBox[0, 1] + height;
                pointBox[1, 2] = bbox[1, 2];
                if (this.jobFits(pointBox, jobList, true) == PackErrorCode.Success)
                {
                    list.Add(new BBox(id, pointBox));
                }
                index++;
            }
            if (list.Count == 0)
            {
                return false;
            }
            // The candidates are ordered by BBox.DistCompare and the first is used.
            list.Sort(new Comparison<BBox>(BBox.DistCompare));
            BBox.CopyBox(bbox, list[0].Box);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool jobsOverlap(double[,] bbox, CmbInfo jobInfo)
        {
            bool flag = false;
            double xmin = bbox[0, 0];
            double ymin = bbox[0, 1];
            double xmax = bbox[1, 0];
            double ymax = bbox[1, 1];
            if (((xmin < (jobInfo.footprintBbox[1, 0] + this._gutterX)) && (jobInfo.footprintBbox[0, 0] < (this._gutterX + xmax))) && ((ymin < (jobInfo.footprintBbox[1, 1] + this._gutterY)) && (jobInfo.footprintBbox[0, 1] < (this._gutterY + ymax))))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Every envelope failure is reported as OutOfEnvelope, whatever side failed. In
        /// unrestricted mode the overlap pass runs only when checkOverlap is true. The result is
        /// PartDoesNotFit at the first overlapping entry.
        /// </summary>
        public PackErrorCode jobFits(double[,] bbox, List<CmbInfo> jobList, [MarshalAs(UnmanagedType.U1)] bool checkOverlap)
        {
            if (this.envelopeCheck(bbox) != PackErrorCode.Success)
            {
                return PackErrorCode.OutOfEnvelope;
            }
            if (this._unrestrictedPack && !checkOverlap)
            {
                return PackErrorCode.Success;
            }
            for (int i = 0; i < jobList.Count; i++)
            {
                if (this.jobsOverlap(bbox, jobList[i]))
                {
                    return PackErrorCode.PartDoesNotFit;
                }
            }
            return PackErrorCode.Success;
        }

        /// <summary>
        /// Checks run in a fixed order, and only the first failure is reported. The order is
        /// modeler type, allowed material, size against the envelope, then either taking the pack
        /// settings (first entry) or matching them (later entries). No modeler name or IP rejects
        /// every entry as IncompatibleModeler with an empty prerequisite.
        /// </summary>
        private PackCompatInfo isModelCompatible(CmbInfo cmbOut)
        {
            PackCompatInfo info = new PackCompatInfo();
            string machineType = cmbOut.machineType.ToString();
            if ((this._modelerInfo.ModelerName.Length != 0) && (this._modelerInfo.ModelerIP.Length != 0))
            {
                // A different machine type is still accepted under one of three rules. Two need
                // the matching RandDOptions flag. The third accepts two VT2-class types that
                // Module1 reports as compatible. Any accepted mismatch sets TypeMismatchAllowed.
                if (!string.Equals(this._modelerInfo.ModelerType, cmbOut.machineType.ToString()))
                {
                    info.PackStatus = PackErrorCode.IncompatibleModeler;
                    RandDOptions rndOptions = this._rndOptions;
                    if (rndOptions != null)
                    {
                        if ((rndOptions.AllowTClassDownload && Module1.isModelerTNotVT2ClassChar(this._modelerInfo.ModelerType)) && Module1.isModelerTNotVT2ClassChar(machineType))
                        {
                            info.TypeMismatchAllowed = true;
                            info.PackStatus = PackErrorCode.Success;
                        }
                    }
                    if (info.PackStatus != PackErrorCode.Success)
                    {
                        rndOptions = this._rndOptions;
                        if (((rndOptions != null) && rndOptions.AllowTClassPMDAcroSharing) && (Module1.isModelerTClassChar(this._modelerInfo.ModelerType) && Module1.isModelerTClassChar(machineType)))
                        {
                            info.TypeMismatchAllowed = true;
                            info.PackStatus = PackErrorCode.Success;
                        }
                    }
                    if ((info.PackStatus != PackErrorCode.Success) && ((Module1.isModelerVT2ClassChar(this._modelerInfo.ModelerType) && Module1.isModelerVT2ClassChar(machineType)) && Module1.isCompatibleVT2ModelerChar(this._modelerInfo.ModelerType, machineType)))
                    {
                        info.TypeMismatchAllowed = true;
                        info.PackStatus = PackErrorCode.Success;
                    }
                    if (info.PackStatus != PackErrorCode.Success)
                    {
                        info.ModelerMismatch = true;
                        info.ModelerPrereq = this._modelerInfo.ModelerType;
                        info.CMBActual = cmbOut.machineType.ToString();
                    }
                }
                if (info.PackStatus == PackErrorCode.Success)
                {
                    PackCompatInfo materialInfo = this.isCmbMaterialAllowed(cmbOut);
                    if (materialInfo.PackStatus != PackErrorCode.Success)
                    {
                        return materialInfo;
                    }
                }
                // The box is moved to the origin so only its size is tested; a part that fits in
                // size but sits off the envelope still passes.
                if (info.PackStatus == PackErrorCode.Success)
                {
                    double[,] bbox = new double[2, 3];
                    bbox[0, 0] = 0.0;
                    bbox[0, 1] = 0.0;
                    bbox[1, 0] = cmbOut.boundingBox[1, 0] - cmbOut.boundingBox[0, 0];
                    bbox[1, 1] = cmbOut.boundingBox[1, 1] - cmbOut.boundingBox[0, 1];
                    if (this.envelopeCheck(bbox) != PackErrorCode.Success)
                    {
                        info.PackStatus = PackErrorCode.PartLargerThanEnvelope;
                        info.CMBMismatch = true;
                        info.CmbXSize = cmbOut.boundingBox[1, 0] - cmbOut.boundingBox[0, 0];
                        info.CmbYSize = cmbOut.boundingBox[1, 1] - cmbOut.boundingBox[0, 1];
                    }
                }
                if (info.PackStatus != PackErrorCode.Success)
                {
                    return info;
                }
                // The first entry sets the material, tip, slice height and build mode that all
                // later entries must match. It is accepted only if its build version is allowed,
                // and an empty build mode is stored as "none".
                if (this._cmbList.Count == 0)
                {
                    PackCompatInfo versionInfo = this.isBuildNumberOK(cmbOut);
                    info.PriorVersionCMB = versionInfo.PriorVersionCMB;
                    if (versionInfo.PackStatus == PackErrorCode.Success)
                    {
                        this._packPartMaterial = cmbOut.partMaterial.ToString();
                        this._packPartTip = cmbOut.partTip.ToString();
                        this._packSupportMaterial = cmbOut.supportMaterial.ToString();
                        this._packSupportTip = cmbOut.supportTip.ToString();
                        this._packSliceHeight = cmbOut.sliceHeight;
                        string buildMode = cmbOut.buildMode.ToString();
                        this._packBuildMode = buildMode;
                        if (buildMode.Equals(""))
                        {
                            this._packBuildMode = "none";
                        }
                    }
                    else
                    {
                        return versionInfo;
                    }
                }
                else
                {
                    // Slice heights are doubles, so they may differ by up to 0.0001; 0.0100 and
                    // 0.01005 count as equal.
                    if ((info.PackStatus == PackErrorCode.Success) && (Math.Abs((double) (this._packSliceHeight - cmbOut.sliceHeight)) > 0.0001))
                    {
                        info.PackStatus = PackErrorCode.IncompatibleLayerResolution;
                        info.CMBMismatch = true;
                        double sliceHeight = this._packSliceHeight;
                        info.CMBPrereq = sliceHeight.ToString(CultureInfo.InvariantCulture);
                        sliceHeight = cmbOut.sliceHeight;
                        info.CMBActual = sliceHeight.ToString(CultureInfo.InvariantCulture);
                    }
                    if ((info.PackStatus == PackErrorCode.Success) && !string.Equals(this._packPartMaterial, cmbOut.partMaterial.ToString()))
                    {
                        info.PackStatus = PackErrorCode.IncompatiblePartMaterial;
                        info.CMBMismatch = true;
                        info.CMBPrereq = this._packPartMaterial;
                        info.CMBActual = cmbOut.partMaterial.ToString();
                    }
                    if ((info.PackStatus == PackErrorCode.Success) && !string.Equals(this._packSupportMaterial, cmbOut.supportMaterial.ToString()))
                    {
                        info.PackStatus = PackErrorCode.IncompatibleSupportMaterial;
                        info.CMBMismatch = true;
                        info.CMBPrereq = this._packSupportMaterial;
                        info.CMBActual = cmbOut.supportMaterial.ToString();
                    }
                    if ((info.PackStatus == PackErrorCode.Success) && !string.Equals(this._packPartTip, cmbOut.partTip.ToString()))
                    {
                        info.PackStatus = PackErrorCode.IncompatiblePartTip;
                        info.CMBMismatch = true;
                        info.CMBPrereq = this._packPartTip;
                        info.CMBActual = cmbOut.partTip.ToString();
                    }
                    if ((info.PackStatus == PackErrorCode.Success) && !string.Equals(this._packSupportTip, cmbOut.supportTip.ToString()))
                    {
                        info.PackStatus = PackErrorCode.IncompatibleSupportTip;
                        info.CMBMismatch = true;
                        info.CMBPrereq = this._packSupportTip;
                        info.CMBActual = cmbOut.supportTip.ToString();
                    }
                    if ((info.PackStatus == PackErrorCode.Success) && !this.isBuildModeCompatible(cmbOut.buildMode.ToString()))
                    {
                        info.PackStatus = PackErrorCode.IncompatibleBuildMode;
                        info.CMBMismatch = true;
                        info.CMBPrereq = this._packBuildMode;
                        info.CMBActual = cmbOut.buildMode.ToString();
                    }
                    // Later entries are version-checked only in restricted mode; in unrestricted
                    // mode only the first entry is checked.
                    if ((info.PackStatus == PackErrorCode.Success) && !this._unrestrictedPack)
                    {
                        PackCompatInfo versionInfo = this.isBuildNumberOK(cmbOut);
                        info.PriorVersionCMB = versionInfo.PriorVersionCMB;
                        if (versionInfo.PackStatus != PackErrorCode.Success)
                        {
                            return versionInfo;
                        }
                    }
                }
            }
            else
            {
                info.PackStatus = PackErrorCode.IncompatibleModeler;
                info.ModelerMismatch = true;
                info.ModelerPrereq = "";
                info.CMBActual = cmbOut.machineType.ToString();
            }
            return info;
        }

        /// <summary>
        /// Enforced only for VT2-class modelers with a non-empty material list. The list is split
        /// on single spaces, so "ABS PC" allows either name in any case. An empty list splits to
        /// one empty string and skips the check.
        /// </summary>
        private PackCompatInfo isCmbMaterialAllowed(CmbInfo cmbIn)
        {
            PackCompatInfo info = new PackCompatInfo();
            string[] materials = this._modelerInfo.Materials.Split(new char[] { ' ' });
            if (Module1.isModelerVT2ClassChar(this._modelerInfo.ModelerType) && ((materials.Length > 1) || ((materials.Length == 1) && (materials[0].Length > 0))))
            {
                info.PackStatus = PackErrorCode.UnavailableMaterial;
                for (int i = 0; i < materials.Length; i++)
                {
                    if (string.Equals(materials[i], cmbIn.partMaterial.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        info.PackStatus = PackErrorCode.Success;
                        break;
                    }
                }
                if (info.PackStatus != PackErrorCode.Success)
                {
                    info.ModelerMismatch = true;
                    info.ModelerPrereq = this._modelerInfo.Materials;
                    info.CMBActual = cmbIn.partMaterial.ToString();
                }
            }
            return info;
        }

        /// <summary>
        /// The entry passes quietly when its build version text contains this program's entry
        /// assembly revision. This is a substring test: revision 42 matches any version text that
        /// contains "42". Otherwise the handler may reject it as PriorSWVersion. With no handler,
        /// or when the handler allows it, the result stays Success and PriorVersionCMB is set.
        /// </summary>
        private PackCompatInfo isBuildNumberOK(CmbInfo cmbOut)
        {
            DisallowCmbPriorVersionHandler handler;
            PackCompatInfo info = new PackCompatInfo();
            string buildVersion = cmbOut.buildVersion.ToString();
            int revision = Assembly.GetEntryAssembly().GetName().Version.Revision;
            if (buildVersion.IndexOf(revision.ToString(CultureInfo.InvariantCulture)) < 0)
            {
                string cmbSWVersion = cmbOut.buildVersion.ToString();
                handler = this.DisallowCmbPriorVersionEvent;
                if (handler != null)
                {
                    bool disallow = handler(cmbSWVersion);
                    if (disallow)
                    {
                        info.PackStatus = PackErrorCode.PriorSWVersion;
                        info.CMBMismatch = true;
                        info.CMBPrereq = revision.ToString();
                        info.CMBActual = buildVersion;
                        return info;
                    }
                }
                info.PriorVersionCMB = true;
            }
            return info;
        }

        /// <summary>
        /// Always compatible unless Module1 says this modeler type accepts build modes. In that
        /// case the mode, with "" turned into "none", must equal the pack's stored mode.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool isBuildModeCompatible(string buildMode)
        {
            bool flag = true;
            string mode = "";
            mode = buildMode.Equals("") ? "none" : buildMode;
            if (Module1.modelerCanAcceptBuildModeChar(this._modelerInfo.ModelerType))
            {
                bool sameMode;
                if (string.Equals(this._packBuildMode, mode))
                {
                    sameMode = flag;
                }
                else
                {
                    sameMode = false;
                }
                flag = sameMode;
            }
            return flag;
        }

        public void packAtCenter([MarshalAs(UnmanagedType.U1)] bool center)
        {
            this._packAtCenter = center;
        }

        /// <summary>
        /// Sets the height, width and gutters at once; it does not re-check parts already placed.
        /// </summary>
        public void printerDimensions(double h, double w, double xGutter, double yGutter)
        {
            this._gutterX = xGutter;
            this._gutterY = yGutter;
            this._envelopeHeight = h;
            this._envelopeWidth = w;
        }

        /// <summary>
        /// Moves one entry and shifts the ones between down or up; invalid or equal indices change
        /// nothing.
        /// </summary>
        public void ReorderCmbList(int oldndx, int newndx)
        {
            if (((oldndx >= 0) && (this._cmbList.Count > oldndx)) && (((newndx >= 0) && (this._cmbList.Count > newndx)) && (oldndx != newndx)))
            {
                CmbInfo item = this._cmbList[oldndx];
                this._cmbList.RemoveAt(oldndx);
                this._cmbList.Insert(newndx, item);
            }
        }

        /// <summary>
        /// Writes the current list to list.pck in the temp directory and runs packCmbs to merge it
        /// into jobName. An empty reply counts as success. On success the cumulative estimates are
        /// reloaded from the merged job. _alreadyPacked is set even when the merge fails.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool savePackFile(string jobName, string mergeComment)
        {
            bool flag = false;
            if (jobName.Length < 1)
            {
                return false;
            }
            StringBuilder tempDirBuffer = new StringBuilder(0x200);
            Module1.doSpdqCmd("set ::tempFileDir", tempDirBuffer, tempDirBuffer.Capacity);
            Debug.WriteLine(string.Format("savePackFile() retrieved tmpFileDir as [{0}]", tempDirBuffer.ToString()));
            try
            {
                this._oldPackList = Path.Combine(tempDirBuffer.ToString(), "list.pck");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackFile, [{0}]", ex.ToString()));
                return false;
            }
            // The old list must be removed because savePackList uses CreateNew and would write
            // nothing if the file were still there.
            if (File.Exists(this._oldPackList))
            {
                File.Delete(this._oldPackList);
            }
            this.savePackList(this._oldPackList);
            StringBuilder spdqCmd = new StringBuilder();
            StringBuilder spdqCmdBuffer = new StringBuilder(200);
            spdqCmd.AppendFormat("packCmbs \"{0}\" \"{1}\" ", this._oldPackList, jobName);
            // Slashes are converted before the comment is added, so backslashes inside the comment
            // survive into the command.
            spdqCmd.Replace('\\', '/');
            spdqCmd.AppendFormat("\"{0}\"", escapeQuotedArg(mergeComment));
            Module1.doSpdqCmd(spdqCmd.ToString(), spdqCmdBuffer, spdqCmdBuffer.Capacity);
            if (spdqCmdBuffer.Length == 0)
            {
                flag = true;
                this._lastCmbComment = mergeComment;
                CmbInfo info = new CmbInfo(jobName, false, -1);
                this._cumulativeBuildTime = info.timeEstimate;
                this._cumulativePartVolume = info.partVolume;
                this._cumulativeSupportVolume = info.supportVolume;
            }
            this._alreadyPacked = jobName;
            return flag;
        }

        private static string escapeQuotedArg(string value)
        {
            // Puts a backslash before each backslash, double quote, dollar sign, square bracket
            // and brace, so a"b becomes a\"b and [x] becomes \[x\].
            return Regex.Replace(value, @"([\\""$\[\]{}])", @"\$1");
        }

        /// <summary>
        /// Stops at the first entry whose material fails and returns that result. An empty list
        /// returns a fresh PackCompatInfo.
        /// </summary>
        public PackCompatInfo isPackMaterialOK()
        {
            PackCompatInfo info = new PackCompatInfo();
            for (int i = 0; i < this._cmbList.Count; i++)
            {
                info = this.isCmbMaterialAllowed(this._cmbList[i]);
                if (info.PackStatus != PackErrorCode.Success)
                {
                    break;
                }
            }
            return info;
        }

        /// <summary>
        /// Sends the current envelope size first so the interpreter's CmbFits test uses it. Only
        /// the exact reply "cmbPackSuccess" counts as a fit; any other text or no reply gives
        /// PartDoesNotFit.
        /// </summary>
        public PackErrorCode jobFits(int id)
        {
            PackErrorCode success;
            StringBuilder spdqCmd = new StringBuilder();
            StringBuilder spdqCmdBuffer = new StringBuilder(200);
            spdqCmd.AppendFormat("SetEnvelopeSize {0} {1}", this._envelopeWidth.ToString(CultureInfo.InvariantCulture), this._envelopeHeight.ToString(CultureInfo.InvariantCulture));
            Module1.doSpdqCmd(spdqCmd.ToString(), spdqCmdBuffer, spdqCmdBuffer.Capacity);
            StringBuilder fitsCmd = new StringBuilder();
            StringBuilder fitsBuffer = new StringBuilder(200);
            fitsCmd.AppendFormat("CmbFits {0}", id.ToString(CultureInfo.InvariantCulture));
            Module1.doSpdqCmd(fitsCmd.ToString(), fitsBuffer, fitsBuffer.Capacity);
            if ((fitsBuffer.Length > 0) && fitsBuffer.ToString().Equals("cmbPackSuccess"))
            {
                success = PackErrorCode.Success;
            }
            else
            {
                success = PackErrorCode.PartDoesNotFit;
            }
            return success;
        }

        public string CmbComment
        {
            get
            {
                return this._cmbComment;
            }
        }

        public commonnet.RandDOptions RndOptions
        {
            set
            {
                this._rndOptions = value;
            }
        }

        public string PackName
        {
            get
            {
                return this._packName;
            }
            set
            {
                this._packName = value;
            }
        }

        public bool PostAddMergeNeeded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._postAddMergeNeeded;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._postAddMergeNeeded = value;
            }
        }

        public double CumulativeBuildTime
        {
            get
            {
                return this._cumulativeBuildTime;
            }
        }

        public double CumulativePartVolume
        {
            get
            {
                return this._cumulativePartVolume;
            }
        }

        public double CumulativeSupportVolume
        {
            get
            {
                return this._cumulativeSupportVolume;
            }
        }

        public double PackSliceHeight
        {
            get
            {
                return this._packSliceHeight;
            }
        }

        public bool AllowAutoRotate
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._allowAutoRotate;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._allowAutoRotate = value;
            }
        }

        /// <summary>
        /// Write-only; it changes how findJobLocation places parts and whether later entries are
        /// version-checked.
        /// </summary>
        public bool UnrestrictedPack
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._unrestrictedPack = value;
            }
        }

        public bool Shift
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._shift = value;
            }
        }

        /// <summary>
        /// Returns false when no handler is attached, the same as allowing the older version.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool raise_DisallowCmbPriorVersionEvent(string cmbSWVersion)
        {
            DisallowCmbPriorVersionHandler handler = this.DisallowCmbPriorVersionEvent;
            if (handler != null)
            {
                return handler(cmbSWVersion);
            }
            return false;
        }

        /// <summary>
        /// Removes the first entry whose model number, written as invariant text, equals
        /// partNumber, and tells the interpreter with RemoveCmb. The totals are then rebuilt by
        /// summing the remaining entries, so they no longer come from the last merged job. An
        /// emptied list also resets the sequence number and the stagger.
        /// </summary>
        public void RemovePart(string partNumber)
        {
            int i;
            int partCount = this._cmbList.Count;
            for (i = 0; i < partCount; i++)
            {
                CmbInfo info = this._cmbList[i];
                if (string.Compare(info.modelNumber.ToString(CultureInfo.InvariantCulture), partNumber) == 0)
                {
                    this._cmbList.RemoveAt(i);
                    StringBuilder builder = new StringBuilder();
                    StringBuilder spdqCmdBuffer = new StringBuilder(200);
                    builder.AppendFormat("RemoveCmb \"{0}\"", info.modelNumber.ToString(CultureInfo.InvariantCulture));
                    Module1.doSpdqCmd(builder.ToString(), spdqCmdBuffer, spdqCmdBuffer.Capacity);
                    break;
                }
            }
            int count = this._cmbList.Count;
            this._cumulativeBuildTime = 0.0;
            this._cumulativePartVolume = 0.0;
            this._cumulativeSupportVolume = 0.0;
            for (i = 0; i < count; i++)
            {
                CmbInfo remaining = this._cmbList[i];
                this._cumulativeBuildTime = remaining.timeEstimate + this._cumulativeBuildTime;
                this._cumulativePartVolume = remaining.partVolume + this._cumulativePartVolume;
                this._cumulativeSupportVolume = remaining.supportVolume + this._cumulativeSupportVolume;
            }
            if (this._cmbList.Count == 0)
            {
                this._cmbSequenceNum = 1;
                this._initialPackStagger = 0.0;
            }
        }

        /// <summary>
        /// Each line is {fullPath} xmin ymin rotateAngle shiftX shiftY, written in invariant
        /// culture. An existing file makes CreateNew throw, and the method then logs and returns
        /// without writing.
        /// </summary>
        private void savePackList(string packListName)
        {
            StreamWriter writer;
            FileStream stream = null;
            try
            {
                stream = new FileStream(packListName.ToString(), FileMode.CreateNew);
            }
            catch (Exception exception)
            {
                Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.savePackList creating FileStream, [{0}]", exception.ToString()));
                return;
            }
            writer = new StreamWriter(stream);
            for (int i = 0; i < this._cmbList.Count; i++)
            {
                CmbInfo info = this._cmbList[i];
                StringBuilder builder = new StringBuilder();
                double ymin = info.footprintBbox[0, 1];
                double xmin = info.footprintBbox[0, 0];
                builder.AppendFormat("{{{0}}} {1} {2} ", info.fullPath, xmin.ToString(CultureInfo.InvariantCulture), ymin.ToString(CultureInfo.InvariantCulture));
                float shiftY = info.shiftContours.Y;
                float shiftX = info.shiftContours.X;
                double rotateAngle = info.rotateAngle;
                builder.AppendFormat("{0} {1} {2}", rotateAngle.ToString(CultureInfo.InvariantCulture), shiftX.ToString(CultureInfo.InvariantCulture), shiftY.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine(builder.ToString());
            }
            writer.Close();
            stream.Close();
        }

        /// <summary>
        /// Only items whose runtime type name is exactly commonnet.ModelerInfo are used; when there
        /// are several, the last one wins.
        /// </summary>
        public void ImportSubjects(ArrayList subjects)
        {
            IEnumerator enumerator = subjects.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    object current = enumerator.Current;
                    if (current.GetType().ToString().Equals("commonnet.ModelerInfo"))
                    {
                        this._modelerInfo = (ModelerInfo) current;
                    }
                }
                while (enumerator.MoveNext());
            }
        }

        /// <summary>
        /// Only the running totals are cleared; the entries and the saved pack list stay as they
        /// are.
        /// </summary>
        public void ClearCumulativeEstimates()
        {
            this._cumulativeBuildTime = 0.0;
            this._cumulativePartVolume = 0.0;
            this._cumulativeSupportVolume = 0.0;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// Dropping the list file makes findJobName treat the next job as changed and merge again.
        /// </summary>
        public void resetListPck()
        {
            bool flag = true;
            if (File.Exists(this._oldPackList) == flag)
            {
                File.Delete(this._oldPackList);
            }
            this._oldPackList = "";
        }

        /// <summary>
        /// Finds the union of all footprints and moves every footprint by one offset, either
        /// centring the union in the envelope or moving its minimum corner to the origin. With
        /// width 10.3 and a union from x 1 to 4, shiftX = (10.3 - 3) * 0.5 - 1 = 2.65, so the union
        /// spans 3.65 to 6.65.
        /// </summary>
        private void shiftAll(string location)
        {
            CmbInfo info;
            // Start values of 60 and -60 are replaced by the first footprint, since any coordinate
            // inside the envelope beats them.
            double minX = 60.0;
            double maxX = -60.0;
            double minY = 60.0;
            double maxY = -60.0;
            for (int i = 0; i < this._cmbList.Count; i++)
            {
                info = this._cmbList[i];
                double width = info.footprintBbox[1, 0] - info.footprintBbox[0, 0];
                double height = info.footprintBbox[1, 1] - info.footprintBbox[0, 1];
                double x = info.footprintBbox[0, 0];
                double y = info.footprintBbox[0, 1];
                if (x < minX)
                {
                    minX = x;
                }
                double right = x + width;
                if (right > maxX)
                {
                    maxX = right;
                }
                if (y < minY)
                {
                    minY = y;
                }
                double top = y + height;
                if (top > maxY)
                {
                    maxY = top;
                }
            }
            double shiftX = 0.0;
            double shiftY = 0.0;
            if (string.Compare(location, "center") == 0)
            {
                shiftX = ((this._envelopeWidth - (maxX - minX)) * 0.5) - minX;
                shiftY = ((this._envelopeHeight - (maxY - minY)) * 0.5) - minY;
            }
            else
            {
                shiftX = -minX;
                shiftY = -minY;
            }
            for (int j = 0; j < this._cmbList.Count; j++)
            {
                info = this._cmbList[j];
                info.footprintBbox[0, 0] = info.footprintBbox[0, 0] + shiftX;
                info.footprintBbox[1, 0] = info.footprintBbox[1, 0] + shiftX;
                info.footprintBbox[0, 1] = info.footprintBbox[0, 1] + shiftY;
                info.footprintBbox[1, 1] = info.footprintBbox[1, 1] + shiftY;
            }
            // The interpreter's envelope origin is moved by the opposite offset; with an empty
            // list no command is sent.
            if (this._cmbList.Count > 0)
            {
                double originY = -shiftY;
                double originX = -shiftX;
                Module1.doSpdqCmd(string.Format("MoveEnvelopeOrigin {0} {1}", originX.ToString(CultureInfo.InvariantCulture), originY.ToString(CultureInfo.InvariantCulture)), null, 0);
            }
            // The footprints have moved, so the saved list is dropped to force a new merge.
            bool flag = true;
            if (File.Exists(this._oldPackList) == flag)
            {
                File.Delete(this._oldPackList);
            }
            this._oldPackList = "";
        }

        /// <summary>
        /// The location is stored only while the entry still holds (0,0), so the first position
        /// reported is kept and isMergeNeeded compares against it later.
        /// </summary>
        public void updateNodeLocationAt(int partIndex, PointF location)
        {
            if ((partIndex >= 0) && (partIndex < this._cmbList.Count))
            {
                CmbInfo info = this._cmbList[partIndex];
                if ((info.nodeLocation.X == 0.0) && (info.nodeLocation.Y == 0.0))
                {
                    info.nodeLocation = location;
                }
            }
        }

        /// <summary>
        /// Sends an existing job file to the modeler at modelerIP. The job is first read back and
        /// checked against the envelope. The send result is mapped to a PackErrorCode, and on the
        /// remaining statuses a trace line records the job's settings and the part ids.
        /// </summary>
        public PackCompatInfo sendToModeler([MarshalAs(UnmanagedType.U1)] bool immediateBuild, string jobName, string modelerIP)
        {
            PackCompatInfo info = new PackCompatInfo();
            StringBuilder userNameBuffer = new StringBuilder(0x200);
            Module1.doSpdqCmd("set ::userName", userNameBuffer, userNameBuffer.Capacity);
            if (string.Compare(jobName, "") == 0)
            {
                info.PackStatus = PackErrorCode.MissingCmb;
                return info;
            }
            CmbInfo jobInfo = new CmbInfo(jobName, false, -1);
            info = this.envelopeCheck(jobInfo);
            if (info.PackStatus != PackErrorCode.Success)
            {
                return info;
            }
            Module1.doSpdqCmd("establishConnection", null, 0);
            bool tempCopyMade = false;
            string path = "";
            // A path containing ' or ~ is first copied to a temp filename and that copy is sent
            // instead. If the copy fails, the original path is sent.
            if (Regex.IsMatch(jobName, @"['~']+"))
            {
                StringBuilder builder = new StringBuilder(0x200);
                Module1.doSpdqCmd("tempFilename [file join [set ::tempFileDir] pack.cmb.gz]", builder, builder.Capacity);
                path = builder.ToString();
                if (!path.Equals(""))
                {
                    try
                    {
                        File.Copy(jobName, path);
                        jobName = path;
                        tempCopyMade = true;
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.sendToModeler doing file copy, [{0}]", ex.ToString()));
                    }
                }
            }
            commonnet.CmbSendStatus status = cmbUtil.sendCmb(modelerIP, jobName, userNameBuffer.ToString(), this._packName, immediateBuild);
            if (status == commonnet.CmbSendStatus.Unable)
            {
                info.PackStatus = PackErrorCode.UnableToConnect;
            }
            else if (status == commonnet.CmbSendStatus.Cancel)
            {
                info.PackStatus = PackErrorCode.UserCancel;
            }
            else if (status == commonnet.CmbSendStatus.PrintFailed)
            {
                info.PackStatus = PackErrorCode.PrintFailed;
            }
            else if (jobInfo != null)
            {
                StringBuilder partIds = new StringBuilder();
                for (int i = 0; i < this._cmbList.Count; i++)
                {
                    int partID = this._cmbList[i].partID;
                    if (partID < 0)
                    {
                        int importedId = -partID;
                        partIds.AppendFormat("I{0}", importedId.ToString());
                    }
                    else
                    {
                        partIds.Append(partID.ToString());
                    }
                    if (i < (this._cmbList.Count - 1))
                    {
                        partIds.Append(",");
                    }
                }
                MSTrace.Dbg2(RaldezaUtil.StrataDatadir, jobInfo.machineType.ToString(), jobInfo.partMaterial.ToString(), jobInfo.partTip.ToString(), jobInfo.supportMaterial.ToString(), jobInfo.supportTip.ToString(), jobInfo.sliceHeight, jobInfo.boundingBox, jobInfo.timeEstimate, jobInfo.partVolume, jobInfo.supportVolume, partIds.ToString());
            }
            // Only the temp copy is deleted; the job file the caller passed in is left in place.
            if (tempCopyMade)
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception exception2)
                {
                    Debug.WriteLine(string.Format("CATEX: ** Excep in PackMethod.sendToModeler doing file delete, [{0}]", exception2.ToString()));
                }
            }
            return info;
        }
    }
}
