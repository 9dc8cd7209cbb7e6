/*
 * Holds one model's box as a 2x3 array, with row 0 the min corner and row 1 the max corner in X,
 * Y, Z, plus an ID and two values fixed at construction: the min corner's XY distance from the
 * origin and the XY footprint area. The static comparers sort boxes by area, largest first, or by
 * distance, nearest first.
 */
using System;

namespace PackMethods
{
	class BBox
	{
		private int _id;
		private double[,] _bbox;
		private double _dist, _area;
		/// <summary>
		/// Stores the caller's array by reference, and the corner setters do not recompute Dist or
		/// Area. Example: min (3,4) and max (5,8) give Dist 5 and Area 8.
		/// </summary>
		public BBox(int modelNumber, double[,] boundingBox)
		{
			_id = modelNumber;
			_bbox = boundingBox;
            double xMax, xMin, yMax, yMin;
			xMax = _bbox[0, 0];
			xMin = _bbox[0, 0];
			yMax = _bbox[0, 1];
			yMin = _bbox[0, 1];
			_dist = Math.Sqrt(yMax * yMax + xMin * xMin);
			xMax = _bbox[1, 0];
			xMin = _bbox[0, 0];
			yMax = _bbox[1, 1];
			yMin = _bbox[0, 1];
			_area = (yMax - yMin) * (xMax - xMin);
		}
		public BBox()
		{
			_id = 0;
			_bbox = new double[2, 3];
			_bbox[0, 0] = 0.0;
            _bbox[0, 1] = 0.0;
            _bbox[0, 2] = 0.0;
            _bbox[1, 0] = 0.1;
            _bbox[1, 1] = 0.1;
            _bbox[1, 2] = 0.1;
            _dist = 0.141;
            _area = 0.01;
		}
		public double[,] Box { get { return _bbox; } set { _bbox = value; } }
		public double MinX { get { return _bbox[0, 0]; } set { _bbox[0, 0] = value; } }
		public double MinY { get { return _bbox[0, 1]; } set { _bbox[0, 1] = value; } }
		public double MinZ { get { return _bbox[0, 2]; } set { _bbox[0, 2] = value; } }
		public double MaxX { get { return _bbox[1, 0]; } set { _bbox[1, 0] = value; } }
		public double MaxY { get { return _bbox[1, 1]; } set { _bbox[1, 1] = value; } }
		public double MaxZ { get { return _bbox[1, 2]; } set { _bbox[1, 2] = value; } }
		public int ID { get { return _id; } set { _id = value; } }
		public double Dist { get { return _dist; } }
		public double Area { get { return _area; } }

		public static void CopyBox(double[,] destBox, double[,] sourceBox)
		{
			// Leaves destBox unchanged unless both arrays are rank 2 with six elements.
			if (destBox.Rank == sourceBox.Rank && destBox.Rank == 2 &&
				 destBox.Length == sourceBox.Length && destBox.Length == 6)
			{
				destBox[0, 0] = sourceBox[0, 0];
				destBox[0, 1] = sourceBox[0, 1];
				destBox[0, 2] = sourceBox[0, 2];
				destBox[1, 0] = sourceBox[1, 0];
				destBox[1, 1] = sourceBox[1, 1];
				destBox[1, 2] = sourceBox[1, 2];
			}
		}
		public static int AreaCompare(BBox b1, BBox b2)
		{
			// The operands are swapped so that larger areas sort first.
			return b2._area.CompareTo(b1._area);
		}

		public static int DistCompare(BBox b1, BBox b2)
		{
			return b1._dist.CompareTo(b2._dist);
		}
	}

}
