using System;

namespace PipeBend
{
    /// <summary>
    /// Offsets a segment into two parallel segments, one on each side, each at the given offset
    /// from the original.
    /// </summary>
    class parallel_lines
    {
        //定义现实中两条线平行线的offset距离
        class LineEndPoint
        {
            public double x;
            public double y;

            public LineEndPoint()
            {
                this.x = 0.0;
                this.y = 0.0;
            }

            public LineEndPoint(double x, double y)
            {
                this.x = x;
                this.y = y;
            }
        }

        class LineEndPoint3D
        {
            public double x;
            public double y;
            public double z;

            public LineEndPoint3D()
            {
                this.x = 0.0;
                this.y = 0.0;
                this.z = 0.0;
            }
        }

        /// <summary>
        /// Results of Cal_parallel_lines; R and L are the two sides, with each side's start and end
        /// taken from pointX/pointY slots 0 to 3.
        /// </summary>
        public double LineStartRX;
        public double LineStartRY;
        public double LineEndRX;
        public double LineEndRY;
        public double LineStartLX;
        public double LineStartLY;
        public double LineEndLX;
        public double LineEndLY;

        private double x1;
        private double y1;
        private double x2;
        private double y2;
        private double offset;
        private double LineAngle;
        private double TempProjectivePointX = 0;
        private double TempProjectivePointY = 0;
        /// <summary>
        /// Slots 0 and 1 are measured from the segment's start point, slots 2 and 3 from its end
        /// point.
        /// </summary>
        public double[] pointX = new double[4];
        public double[] pointY = new double[4];

        public parallel_lines(double x1, double y1, double x2, double y2, double offset)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.offset = offset;
        }

        public void Cal_parallel_lines()
        {
            // The width passed is twice the offset because CalculateRoadLineCPoint halves it, so
            // each side lies exactly offset away from the segment.
            CalculateRoadLineCPoint(x1, y1, x2, y2, offset * 2.0);

            // The L side starts at slot 3 (near the original end) and ends at slot 0 (near the
            // original start), so its direction runs opposite to the input; the R side does the
            // same with slots 2 and 1.
            LineStartLX = pointX[3];
            LineStartLY = pointY[3];
            LineEndLX = pointX[0];
            LineEndLY = pointY[0];

            LineStartRX = pointX[2];
            LineStartRY = pointY[2];
            LineEndRX = pointX[1];
            LineEndRY = pointY[1];
        }

        /// <summary>
        /// Sets LineAngle in degrees in the range [0, 360) from the direction vector; both deltas
        /// zero matches no branch, so LineAngle keeps its previous value.
        /// </summary>
        private void LineAngleCalculation(double DeltaX, double DeltaY)
        {
            //计算线与x轴的夹角
            if (DeltaY == 0.0 && DeltaX > 0.0)
            {
                this.LineAngle = 0.0;
            }
            else if (DeltaY == 0.0 && DeltaX < 0.0)
            {
                this.LineAngle = 180.0;
            }
            else if (DeltaX == 0.0 && DeltaY > 0.0)
            {
                this.LineAngle = 90.0;
            }
            else if (DeltaX == 0.0 && DeltaY < 0.0)
            {
                this.LineAngle = 270.0;
            }
            else
            {
                // Atan only covers -90..90 degrees, so the quadrant branches below shift it; for
                // example DeltaX=-1, DeltaY=1 gives -45 + 180 = 135.
                this.LineAngle = Math.Atan(DeltaY / DeltaX) * 180.0 / Math.PI;

                if (DeltaX > 0.0 && DeltaY > 0.0)
                {

                }
                else if (DeltaX < 0.0 && DeltaY > 0.0)
                {
                    this.LineAngle = 180.0 + this.LineAngle;
                }
                else if (DeltaX < 0.0 && DeltaY < 0.0)
                {
                    this.LineAngle = 180.0 + this.LineAngle;
                }
                else if (DeltaX > 0.0 && DeltaY < 0.0)
                {
                    this.LineAngle = 360.0 + this.LineAngle;
                }
            }
        }

        /// <summary>
        /// Rotates the hypotenuse off LineAngle by asin(PipeR / HypotenuseLength) and walks its
        /// length from (X, Y); the tip lands on the far end of the opposite side at perpendicular
        /// distance PipeR from the segment.
        /// </summary>
        private void PipeProjectivePointCalculation(double HypotenuseLength, double PipeR, double X, double Y, int i)
        {
            double tempPipeAngle = Math.Asin(PipeR / HypotenuseLength) * 180.0 / Math.PI;

            // Odd slots turn counterclockwise and even slots turn clockwise, which puts the two
            // points from each end on opposite sides of the segment.
            if (i == 1 || i == 3)
            {
                tempPipeAngle = LineAngle + tempPipeAngle;
            }
            else
            {
                tempPipeAngle = LineAngle - tempPipeAngle;
            }

            if (tempPipeAngle > 360.0)
            {
                tempPipeAngle = tempPipeAngle - 360.0;
            }
            else if (tempPipeAngle < 0.0)
            {
                tempPipeAngle = tempPipeAngle + 360.0;
            }

            // Worked example: a segment from (0,0) to (4,0) with PipeR 3 gives hypotenuse 5 and
            // asin(3/5) of about 36.87 degrees, so slot 1 is (4,3) and slot 0 is (4,-3).
            double DeltaX = HypotenuseLength * Math.Cos(tempPipeAngle * Math.PI / 180.0);
            double DeltaY = HypotenuseLength * Math.Sin(tempPipeAngle * Math.PI / 180.0);

            this.TempProjectivePointX = X + DeltaX;
            this.TempProjectivePointY = Y + DeltaY;
        }

        private void CalculateRoadLineCPoint(double LineStartX, //起点x
                                            double LineStartY, //起点y
                                            double LineEndX, //终点x
                                            double LineEndY, //终点y
                                            double RoadWidth) //风管宽度
        {
            // A zero-length segment leaves LineAngle unchanged and makes the hypotenuse equal to
            // half the width, so asin returns 90 degrees.
            double LineLength = Math.Pow((Math.Pow((LineEndX - LineStartX), 2.0)) + (Math.Pow((LineEndY - LineStartY), 2.0)), 0.5);

            this.LineAngleCalculation(LineEndX - LineStartX, LineEndY - LineStartY);

            // This is the diagonal from one end of the segment to the other end of an offset line,
            // so its length is sqrt(L² + (w/2)²).
            double HypotenuseLength = Math.Pow(Math.Pow(LineLength, 2.0) + Math.Pow(RoadWidth / 2.0, 2.0), 0.5);
            LineEndPoint a = new LineEndPoint();
            LineEndPoint b = new LineEndPoint();
            a.x = LineStartX;
            a.y = LineStartY;
            b.x = LineEndX;
            b.y = LineEndY;
            for (int i = 0; i <= 3; i++)
            {
                if (i == 0 || i == 1)
                {
                    this.PipeProjectivePointCalculation(HypotenuseLength, RoadWidth / 2.0, a.x, a.y, i);
                    this.pointX[i] = this.TempProjectivePointX;
                    this.pointY[i] = this.TempProjectivePointY;
                }

                if (i == 2 || i == 3)
                {
                    // The end-point slots reuse the same geometry with the direction reversed, so
                    // LineAngle is recomputed and then turned by 180 degrees.
                    this.LineAngleCalculation(b.x - a.x, b.y - a.y);
                    this.LineAngle += 180.0;
                    if (this.LineAngle > 360.0)
                    {
                        this.LineAngle = this.LineAngle - 360.0;
                    }

                    this.PipeProjectivePointCalculation(HypotenuseLength, RoadWidth / 2.0, b.x, b.y, i);
                    this.pointX[i] = this.TempProjectivePointX;
                    this.pointY[i] = this.TempProjectivePointY;
                }
            }
        }
    }
}
