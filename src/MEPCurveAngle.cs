/*
 * Measures the direction of straight MEP curves and the orientation of reference planes against
 * the global X and Y axes, so the layout code can tell whether curves run along X or Y and whether
 * a picked plane cuts across them. Cosines use only the plan (XY) projection, angles come from
 * Revit's AngleTo in radians, and plane tests compare the unit normal to an axis with
 * IsAlmostEqualTo.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvaNix
{
    class MEPCurveAngle
    {
        // 如果是MEPCurve Vector分别于X,Y值作cos Value
        public static double GetCosByX(MEPCurve mepCurve)
        {
            // Cosine between the curve's plan direction and +X: endpoint 1 minus endpoint 0, with
            // Z dropped from both dot product and length. Example: a run of (3, 4, 1) gives 3/5 =
            // 0.6. A purely vertical curve has zero plan length, giving 0/0 = NaN.
            LocationCurve mepCurveLocation = mepCurve.Location as LocationCurve;
            XYZ p1 = mepCurveLocation.Curve.GetEndPoint(0);
            XYZ p2 = mepCurveLocation.Curve.GetEndPoint(1);

            // 求向量
            double x = p2.X - p1.X;
            double y = p2.Y - p1.Y;
            double z = p2.Z - p1.Z;

            XYZ v1 = new XYZ(x, y, z);
            XYZ v2 = XYZ.BasisX;

            double cos = (v1.X * v2.X + v1.Y * v2.Y) / (Math.Sqrt(v1.X * v1.X + v1.Y * v1.Y) * Math.Sqrt(v2.X * v2.X + v2.Y * v2.Y));
            return cos;
        }
        /// <summary>
        /// Same as GetCosByX against +Y; the (3, 4, 1) run gives 4/5 = 0.8. Sign follows endpoint
        /// order, so reversing a curve negates the result.
        /// </summary>
        public static double GetCosByY(MEPCurve mepCurve)
        {
            LocationCurve mepCurveLocation = mepCurve.Location as LocationCurve;
            XYZ p1 = mepCurveLocation.Curve.GetEndPoint(0);
            XYZ p2 = mepCurveLocation.Curve.GetEndPoint(1);

            // 求向量
            double x = p2.X - p1.X;
            double y = p2.Y - p1.Y;
            double z = p2.Z - p1.Z;

            XYZ v1 = new XYZ(x, y, z);
            XYZ v2 = XYZ.BasisY;

            double cos = (v1.X * v2.X + v1.Y * v2.Y) / (Math.Sqrt(v1.X * v1.X + v1.Y * v1.Y) * Math.Sqrt(v2.X * v2.X + v2.Y * v2.Y));
            return cos;
        }


        // 求与x夹角
        public static double GetAngleByX(MEPCurve mepCurve)
        {
            // Unsigned angle in radians, from 0 to π, between the curve's 3D direction and +X; the
            // location curve must be a Line or the cast yields null and reading Direction throws,
            // which is shown and rethrown.
            double angle = 0;
            try
            {
                Line sc = Line.CreateBound(XYZ.Zero, XYZ.BasisX);
                LocationCurve locationCurve = mepCurve.Location as LocationCurve;
                Line line = locationCurve.Curve as Line;
                angle = line.Direction.AngleTo(sc.Direction);
                return angle;
            }
            catch (Exception e)
            {
                TaskDialog.Show("GARRARIX", "GetAngleByX\n" + e.Message);
                throw;
            }
        }

        // 求与Y轴的夹角
        public static double GetAngleByY(MEPCurve mepCurve)
        {
            double angle = 0;
            try
            {
                Line sc = Line.CreateBound(XYZ.Zero, XYZ.BasisY);
                LocationCurve locationCurve = mepCurve.Location as LocationCurve;
                Line line = locationCurve.Curve as Line;
                angle = line.Direction.AngleTo(sc.Direction);
                return angle;
            }
            catch (Exception e)
            {
                TaskDialog.Show("GARRARIX", "GetAngleByY\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// 判定多个MEPCurve的平行性
        /// </summary>
        /// <param name="selElements"></param>
        /// <returns></returns>
        public static bool IsHorizontalCurve(IList<Element> selElements)
        {
            // Only the first element is tested: it counts as running along X when its cosine to Y
            // rounds to 0 at two decimals, within about 0.3 degrees of the X axis. A NaN cosine
            // never equals 0, so vertical curves return false.
            MEPCurve mepCurve = selElements.First() as MEPCurve;
            double cosY = GetCosByY(mepCurve);

            if (Math.Round(cosY, 2) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 判定多个MEPCurve的垂直性
        /// </summary>
        /// <param name="selElements"></param>
        /// <returns></returns>
        public static bool IsVerticalCurve(IList<Element> selElements)
        {
            // Mirror test on the first element against X, true when it runs along Y within the
            // same tolerance.
            MEPCurve mepCurve = selElements.First() as MEPCurve;
            double cosX = GetCosByX(mepCurve);

            if (Math.Round(cosX, 2) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        // 是否是竖直的平面
        public static bool isHorizontalPlane(ReferencePlane rfPlane)
        {
            // True when the normal is plus or minus Y, so the plane cuts across curves running
            // along Y.
            XYZ v = XYZ.BasisY;
            if (rfPlane.Normal.IsAlmostEqualTo(v) || rfPlane.Normal.IsAlmostEqualTo(v.Negate()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool isVerticalPlane(ReferencePlane rfPlane)
        {
            // True when the normal is plus or minus X; the horizontal layout requires this so the
            // plane crosses curves running along X.
            XYZ v = XYZ.BasisX;

            if (rfPlane.Normal.IsAlmostEqualTo(v) || rfPlane.Normal.IsAlmostEqualTo(v.Negate()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

       
        /// <summary>
        /// 判定MEPCurve的方向是否与参考平面的法线平行
        /// </summary>
        /// <param name="_mepCurve"></param>
        /// <param name="_refPlane"></param>
        /// <returns></returns>
        public static bool MEPCurveOrthogonalToPlane(MEPCurve _mepCurve, ReferencePlane _refPlane)
        {
            // True when the curve's unit direction matches the plane normal or its negation within
            // 0.01 on each of X, Y and Z, so curves drawn in either direction pass; that tolerance
            // is roughly half a degree. The curve must be a Line, otherwise the cast yields null.
            LocationCurve mepCurveLine = _mepCurve.Location as LocationCurve;
            Line line = mepCurveLine.Curve as Line;
            XYZ mepDirection = line.Direction;
            XYZ refPlaneDirecition = _refPlane.Normal;

            // 已知计算误差是e-17数量级，测试范围取e-2，which is 0.01，足够了..
            if (Math.Abs(mepDirection.X - refPlaneDirecition.X) < 0.01 && Math.Abs(mepDirection.Y - refPlaneDirecition.Y) < 0.01 && Math.Abs(mepDirection.Z - refPlaneDirecition.Z) < 0.01)
            {// 4* 向 or 2* 向排布
                return true;
            }
            else if (Math.Abs(mepDirection.X + refPlaneDirecition.X) < 0.01 && Math.Abs(mepDirection.Y + refPlaneDirecition.Y) < 0.01 && Math.Abs(mepDirection.Z + refPlaneDirecition.Z) < 0.01)
            {// 2* 向 or 4* 向排布，
                return true;
            }
            else
            {
                return false;
            }
        }


    }//========================class for MEPCurveAngle
}
