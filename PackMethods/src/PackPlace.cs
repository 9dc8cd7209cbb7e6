/*
 * Places pack models on the build footprint and keeps the pack totals and spdq's copy of the
 * footprints in step. addModelToGrid, doRotateModel and autoPackJob turn models with setRotation
 * and look for room with findJobLocation among the models in _cmbList. Each of them registers a
 * footprint through placeCmb only once a place is found. A footprint is a two-by-two array whose
 * row 0 holds the low X,Y corner and row 1 the high corner. A refused rotation or repack puts back
 * the angles and boxes that were saved before it began.
 */
namespace PackMethods
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Runtime.InteropServices;

    // The placing half of PackMethod: adding a model to the pack, turning it and repacking them all.
    public partial class PackMethod
    {
        /// <summary>
        /// The sequence number is given before the fit test but counted up only after a place is
        /// found, so a model that does not fit leaves its number for the next one. Example: a
        /// turned footprint of (1,2)-(4,6) that finds no room is reported as 3 by 4.
        /// </summary>
        public PackCompatInfo addModelToGrid(CmbInfo cmbIn, bool copy)
        {
            PackCompatInfo info = this.isModelCompatible(cmbIn);
            // An incompatible model returns the compatibility answer before any number or rotation
            // is given to it.
            if (info.PackStatus != PackErrorCode.Success)
            {
                return info;
            }
            cmbIn.modelNumber = this._cmbSequenceNum;
            this.setRotation(cmbIn, cmbIn.rotateAngle);
            if (!this.findJobLocation(cmbIn.modelNumber, cmbIn.footprintBbox, this._cmbList))
            {
                info.PackStatus = PackErrorCode.PartDoesNotFit;
                info.CmbXSize = cmbIn.footprintBbox[1, 0] - cmbIn.footprintBbox[0, 0];
                info.CmbYSize = cmbIn.footprintBbox[1, 1] - cmbIn.footprintBbox[0, 1];
                return info;
            }
            this._cmbSequenceNum++;
            if (copy)
            {
                // a copy is drawn at its own place
                cmbIn.nodeLocation = new PointF();
            }
            else
            {
                this._cmbComment = cmbIn.comment.ToString();
            }
            this.placeCmb(cmbIn);
            this._cmbList.Add(cmbIn);
            this._cumulativeBuildTime += cmbIn.timeEstimate;
            this._cumulativePartVolume += cmbIn.partVolume;
            this._cumulativeSupportVolume += cmbIn.supportVolume;
            // Recentering after an add happens only with shifting and centering on and
            // unrestricted packing off; otherwise the model stays at the place it was given.
            if (this._shift && this._packAtCenter && !this._unrestrictedPack)
            {
                this.shiftAll("center");
            }
            return info;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool doRotateModel(string modelNumber, double deg)
        {
            // Model numbers arrive as text and are matched in the invariant culture, the same form
            // placeCmb sends them in; an unknown number returns false with nothing changed.
            CmbInfo info = this._cmbList.Find(delegate(CmbInfo c) { return c.modelNumber.ToString(CultureInfo.InvariantCulture) == modelNumber; });
            if (info == null)
            {
                return false;
            }
            // The box is cloned because setRotation writes into the same array.
            double[,] oldBox = (double[,]) info.footprintBbox.Clone();
            double oldAngle = info.rotateAngle;
            this.setRotation(info, oldAngle + deg);
            // turned about the center of its footprint
            double dx = ((oldBox[0, 0] + oldBox[1, 0]) - (info.footprintBbox[0, 0] + info.footprintBbox[1, 0])) * 0.5;
            double dy = ((oldBox[0, 1] + oldBox[1, 1]) - (info.footprintBbox[0, 1] + info.footprintBbox[1, 1])) * 0.5;
            this.offsetBox(info.footprintBbox, dx, dy);
            // The model is tested against a copy of the list without itself, so its own old
            // footprint never blocks it.
            List<CmbInfo> others = new List<CmbInfo>(this._cmbList);
            others.Remove(info);
            // A turn that fits in place keeps that place; otherwise findJobLocation looks for
            // another place among the others, and the turn is undone only when both fail.
            if ((this.jobFits(info.footprintBbox, others, false) != PackErrorCode.Success) && !this.findJobLocation(info.modelNumber, info.footprintBbox, others))
            {
                // The angle is set back before the box is copied, since setRotation also rebuilds
                // the turned contours and their shift, which the box copy does not touch.
                this.setRotation(info, oldAngle);
                BBox.CopyBox(info.footprintBbox, oldBox);
                return false;
            }
            this.placeCmb(info);
            return true;
        }

        // Packs every model again from the corner, largest first (turned a quarter when that is allowed
        // and the model does not fit), then centers the pack when asked; false leaves the pack as it was.
        [return: MarshalAs(UnmanagedType.U1)]
        public bool autoPackJob()
        {
            // angles and boxes are indexed by position in _cmbList, the ID that each BBox carries,
            // so each saved value can still be found after the sort.
            List<BBox> boxes = new List<BBox>();
            double[] angles = new double[this._cmbList.Count];
            for (int i = 0; i < this._cmbList.Count; i++)
            {
                angles[i] = this._cmbList[i].rotateAngle;
                boxes.Add(new BBox(i, (double[,]) this._cmbList[i].footprintBbox.Clone()));
            }
            boxes.Sort(new Comparison<BBox>(BBox.AreaCompare));
            // The unrestricted setting is cleared for the search and put back before either
            // outcome returns.
            bool unrestricted = this._unrestrictedPack;
            this._unrestrictedPack = false;
            // Each model is fitted only against those already repacked, not against old positions,
            // so the first one starts on an empty plate.
            List<CmbInfo> packed = new List<CmbInfo>();
            bool fits = true;
            foreach (BBox box in boxes)
            {
                CmbInfo info = this._cmbList[box.ID];
                fits = this.findJobLocation(info.modelNumber, info.footprintBbox, packed);
                // The quarter turn stays on the model when it then fits; when it still does not
                // fit, the loop stops and the restore below undoes the turn.
                if (!fits && this._allowAutoRotate)
                {
                    this.setRotation(info, info.rotateAngle + 90.0);
                    fits = this.findJobLocation(info.modelNumber, info.footprintBbox, packed);
                }
                if (!fits)
                {
                    break;
                }
                packed.Add(info);
            }
            this._unrestrictedPack = unrestricted;
            if (!fits)
            {
                // Every saved model is restored, including ones the loop never reached, whose
                // saved values are still their current ones.
                foreach (BBox box in boxes)
                {
                    CmbInfo info = this._cmbList[box.ID];
                    this.setRotation(info, angles[box.ID]);
                    BBox.CopyBox(info.footprintBbox, box.Box);
                }
                return false;
            }
            // Only a full success registers the new footprints with spdq and then shifts the whole
            // pack. An empty pack skips both loops and still ends with shiftAll and true.
            foreach (CmbInfo info in this._cmbList)
            {
                this.placeCmb(info);
            }
            this.shiftAll(this._packAtCenter ? "center" : "corner");
            return true;
        }

        // rotatedContourList = the contours (or the bounding box) turned by angle degrees and shifted
        // by shiftContours to start at 0,0; the footprint keeps its corner and takes their size
        private void setRotation(CmbInfo info, double angle)
        {
            // Without contours, the outline is taken as a rectangle the size of the bounding box,
            // starting at 0,0.
            List<PointF[]> source = info.contourList;
            if (source.Count == 0)
            {
                float w = (float) (info.boundingBox[1, 0] - info.boundingBox[0, 0]);
                float h = (float) (info.boundingBox[1, 1] - info.boundingBox[0, 1]);
                source = new List<PointF[]>();
                source.Add(new PointF[] { new PointF(0f, 0f), new PointF(w, 0f), new PointF(w, h), new PointF(0f, h) });
            }
            double rad = angle * Math.PI / 180.0;
            double cos = Math.Cos(rad);
            double sin = Math.Sin(rad);
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            List<PointF[]> rotated = new List<PointF[]>();
            foreach (PointF[] contour in source)
            {
                PointF[] pts = new PointF[contour.Length];
                for (int j = 0; j < pts.Length; j++)
                {
                    // Anticlockwise rotation with Y upward. The extents are gathered over all
                    // contours together, so the single shift below keeps their relative positions.
                    pts[j].X = (float) ((contour[j].X * cos) - (contour[j].Y * sin));
                    pts[j].Y = (float) ((contour[j].X * sin) + (contour[j].Y * cos));
                    minX = Math.Min(minX, pts[j].X);
                    minY = Math.Min(minY, pts[j].Y);
                    maxX = Math.Max(maxX, pts[j].X);
                    maxY = Math.Max(maxY, pts[j].Y);
                }
                rotated.Add(pts);
            }
            foreach (PointF[] pts in rotated)
            {
                for (int j = 0; j < pts.Length; j++)
                {
                    // Example: a 4 by 2 rectangle turned 90 degrees spans X -2..0 and Y 0..4. The
                    // points therefore move by (2,0), shiftContours is (2,0), and the footprint
                    // becomes 2 wide and 4 tall from its old low corner.
                    pts[j].X -= minX;
                    pts[j].Y -= minY;
                }
            }
            info.rotateAngle = angle;
            info.rotatedContourList = rotated;
            info.shiftContours = new PointF(-minX, -minY);
            info.footprintBbox[1, 0] = info.footprintBbox[0, 0] + (maxX - minX);
            info.footprintBbox[1, 1] = info.footprintBbox[0, 1] + (maxY - minY);
        }

        /// <summary>
        /// Moves both corners by the same amount, so the size is kept.
        /// </summary>
        private void offsetBox(double[,] box, double dx, double dy)
        {
            box[0, 0] += dx;
            box[1, 0] += dx;
            box[0, 1] += dy;
            box[1, 1] += dy;
        }

        // the model's footprint, registered with spdq's pack geometry
        private void placeCmb(CmbInfo info)
        {
            double[,] b = info.footprintBbox;
            // The invariant culture keeps the decimal point whatever the user's locale. The
            // numbers go as model, low X, low Y, high X and high Y, and no reply buffer is passed.
            Module1.doSpdqCmd(string.Format(CultureInfo.InvariantCulture, "AddCmb {0} {1} {2} {3} {4}", info.modelNumber, b[0, 0], b[0, 1], b[1, 0], b[1, 1]), null, 0);
        }
    }
}
