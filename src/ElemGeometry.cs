/*
 * Static geometry helpers for Revit hanger and MEP elements. They read coordinates from location
 * curves and points. They also walk a family instance's geometry, going from get_Geometry into
 * each GeometryInstance's symbol or instance geometry, to find marker arcs, lines, downward faces
 * and an eight-line arm outline. GetHangerAuxiliaryLine collects the lines that GetHangerLimbCurve
 * then chains into a CurveLoop from a given first line. Both report a shortfall through a
 * TaskDialog and a null result. Perpendicular, GetReferencePlaneLine and GetDistanceBetweenTwoLine
 * do plan and line arithmetic in Revit's internal feet, and the class keeps no fields between
 * calls.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using System.Linq;

namespace SelvaNix
{
    /// <summary>
    /// All members are static, so callers use the class without creating an instance.
    /// </summary>
    class ElemGeometry
    {
        /// <summary>
        /// 水平MEP构件的Y值
        /// </summary>
        public static double HorizontalMEPCurveYValue(Element elem)
        {
            // The as-cast yields null when the element's Location is not a LocationCurve, and the
            // next line then throws NullReferenceException.
            LocationCurve value = elem.Location as LocationCurve;
            // Only end 0 is read, so the value stands for the whole curve only when both ends
            // share the same Y, as in a run along X.
            double result = value.Curve.GetEndPoint(0).Y;

            return result;
        }

        /// <summary>
        /// 垂直MEP构件的X值
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static double VerticalMEPCurveXValue(Element elem)
        {
            LocationCurve value = elem.Location as LocationCurve;
            // Only end 0 is read, so the value stands for the whole curve only when both ends
            // share the same X; a non-curve Location throws on this line.
            double result = value.Curve.GetEndPoint(0).X;

            return result;
        }
        /// <summary>
        /// 构造吊架标高参照点
        /// </summary>
        public static XYZ FindHeightBasePoint(FamilyInstance fi, string heightName)
        {
            // Marker arc radius in millimetres chosen from the height name: 1 for 吊架高度一, 2 for
            // 吊架高度二, 3 for 中间支撑高度; any other name leaves 0.
            double markerRadiusMm = 0;
            if (heightName == "吊架高度一")
            {
                markerRadiusMm = 1;
            }
            else if (heightName == "吊架高度二")
            {
                markerRadiusMm = 2;
            }
            else if (heightName == "中间支撑高度")
            {
                markerRadiusMm = 3;
            }

            // 参照点
            XYZ point = null;

            Autodesk.Revit.DB.Options options1;
            options1 = new Autodesk.Revit.DB.Options();
            // ComputeReferences makes the returned geometry objects carry References; Fine is the
            // most detailed level.
            options1.ComputeReferences = true;
            options1.DetailLevel = ViewDetailLevel.Fine;
            try
            {
                GeometryElement geque1 = fi.get_Geometry(options1);
                System.Collections.IEnumerator ie1 = geque1.GetEnumerator();
                while (ie1.MoveNext())
                {
                    GeometryInstance gmInstance1 = ie1.Current as GeometryInstance;
                    if (null != gmInstance1)
                    {
                        // Instance geometry is already placed by the instance's transform, so the
                        // arc centre comes out in model coordinates.
                        GeometryElement gmInstanceBase1 = gmInstance1.GetInstanceGeometry();
                        System.Collections.IEnumerator ie2 = gmInstanceBase1.GetEnumerator();
                        while (ie2.MoveNext())
                        {
                            Arc l = ie2.Current as Arc;
                            if (null != l)
                            {
                                // Radius is in feet; multiplying by 304.8 gives millimetres,
                                // rounded to two places. Example: 0.0065617 ft × 304.8 ≈ 2.000006,
                                // which rounds to 2.00 and matches the 吊架高度二 marker.
                                if (Math.Round(l.Radius * 304.8, 2) == markerRadiusMm)
                                {
                                    // There is no break, so when several arcs match, the last one
                                    // enumerated wins; null is returned when none match.
                                    point = l.Center;
                                }
                            }
                        }
                    }
                }
                return point;
            }
            catch (Exception ex)
            {
                // The message is shown to the user and the exception is then rethrown with its
                // original stack, so callers still receive it.
                TaskDialog.Show("GARRARIX", "RotateHanger\n" + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// 获取吊架参照线
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static Reference GetReferenceOfHanger(Element elem)
        {
            // 吊架参照线
            Reference referLine = null;

            #region 获取吊架参照线
            // If elem is not a FamilyInstance, hanger is null and get_Geometry on the next lines
            // throws NullReferenceException.
            FamilyInstance hanger = elem as FamilyInstance;
            Autodesk.Revit.DB.Options op1 = new Autodesk.Revit.DB.Options();
            op1.ComputeReferences = true;
            op1.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement gElem = hanger.get_Geometry(op1);
            foreach (GeometryObject geomObj in gElem)
            {
                GeometryInstance gnInstance = geomObj as GeometryInstance;
                if (null != gnInstance)
                {
                    // Symbol geometry is in the family's own coordinates, unlike the instance
                    // geometry used by GetBaseLineOfHanger; only the line's Reference is taken
                    // from it here.
                    GeometryElement gSymbElem = gnInstance.GetSymbolGeometry();
                    foreach (GeometryObject gSymbGeomObj in gSymbElem)
                    {
                        Line lineType = gSymbGeomObj as Line;
                        if (null != lineType)
                        {
                            // 吊架参照线
                            referLine = lineType.Reference;
                            // This break leaves only the inner loop, so when several
                            // GeometryInstance objects hold lines, the first line of the last one
                            // is returned; null means no line was found.
                            break;
                        }
                    }
                }
            }
            #endregion
            return referLine;
        }
        /// <summary>
        /// 获取构件中线
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static Line GetBaseLineOfHanger(Element elem)
        {
            // 吊架主线
            Line HangerMainLine = null;

            #region 获取吊架主线
            FamilyInstance hanger = elem as FamilyInstance;
            Autodesk.Revit.DB.Options op1 = new Autodesk.Revit.DB.Options();
            op1.ComputeReferences = true;
            op1.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement gElem = hanger.get_Geometry(op1);
            foreach (GeometryObject geomObj in gElem)
            {
                GeometryInstance gnInstance = geomObj as GeometryInstance;
                if (null != gnInstance)
                {
                    // 使用GeometryInstance.GetInstanceGeometry()及GetInstanceGeometry(Transform)方法中的任一个，分别获取使用该类型的各图元的原点、方向和缩放后的同一图元的几何图形
                    GeometryElement gSymbElem = gnInstance.GetInstanceGeometry();
                    foreach (GeometryObject gSymbGeomObj in gSymbElem)
                    {
                        Line lineType = gSymbGeomObj as Line;
                        if (null != lineType)
                        {
                            // This line comes from instance geometry and is in model coordinates;
                            // as in GetReferenceOfHanger, the first line of the last
                            // GeometryInstance wins.
                            HangerMainLine = lineType;
                            break;
                        }
                    }
                }
            }
            #endregion

            return HangerMainLine;
        }
        /// <summary>
        /// 获取参考点X坐标
        /// </summary>
        public static double GetXValueOfPoint(Document doc, IList<Reference> list, int i)
        {
            // 基准点
            Reference standPoint = list.ElementAt(i);
            // The reference must resolve to an element whose Location is a LocationPoint, or pLP
            // is null and reading Point throws; i must also be a valid index into list.
            Element pElem = doc.GetElement(standPoint);
            LocationPoint pLP = pElem.Location as LocationPoint;
            Autodesk.Revit.DB.XYZ pPoint = pLP.Point;
            double pX = pPoint.X;
            return pX;
        }
        /// <summary>
        /// 获取参考点Y坐标
        /// </summary>
        public static double GetYValueOfPoint(Document doc, IList<Reference> list, int i)
        {
            // 基准点
            Reference standPoint = list.ElementAt(i);
            // Same lookup as GetXValueOfPoint, differing only in returning Y.
            Element pElem = doc.GetElement(standPoint);
            LocationPoint pLP = pElem.Location as LocationPoint;
            Autodesk.Revit.DB.XYZ pPoint = pLP.Point;
            double pY = pPoint.Y;
            return pY;
        }
        /// <summary>
        /// 获取直线上点的垂足
        /// </summary>
        /// <param name="_line"></param>
        /// <param name="pointP"></param>
        /// <returns></returns>
        public static XYZ Perpendicular(Line _line, XYZ pointP)
        {
            XYZ perpendicularPoint = null;

            // 将线上的P点的坐标转换为double类型
            double pX = pointP.X;
            double pY = pointP.Y;

            // 直线的端点1
            XYZ _lineEnd0 = _line.GetEndPoint(0);
            // Only X and Y of the ends and of P are used, so the foot is found in plan.
            double p0X = _lineEnd0.X;
            double p0Y = _lineEnd0.Y;

            // 直线的端点2
            XYZ _lineEnd1 = _line.GetEndPoint(1);
            double p1X = _lineEnd1.X;
            double p1Y = _lineEnd1.Y;
            // Line parallel to the X axis: the foot keeps P's X and takes the line's Y. Equal end
            // points also land here, before the division below could divide by zero.
            if (p0Y == p1Y)
            {
                perpendicularPoint = new XYZ(pX, p0Y, 0);
                return perpendicularPoint;
            }
            // Line parallel to the Y axis: the foot takes the line's X and keeps P's Y.
            if (p0X == p1X)
            {
                perpendicularPoint = new XYZ(p0X, pY, 0);
                return perpendicularPoint;
            }

            // 计算中间系数
            double value0 = ((pX - p0X) * (p1X - p0X) + (pY - p0Y) * (p1Y - p0Y)) / (Math.Pow(p1X - p0X, 2) + Math.Pow(p1Y - p0Y, 2));

            // 求出垂足坐标
            double perpenX = value0 * (p1X - p0X) + p0X;
            // value0 is the projection parameter t = ((P−P0)·(P1−P0)) / |P1−P0|², and the foot is
            // P0 + t(P1−P0). Example: line (0,0)–(2,2) with P=(2,0) gives t = (4+0)/8 = 0.5 and
            // foot (1,1). A t outside 0..1 puts the foot on the line's extension.
            double perpenY = value0 * (p1Y - p0Y) + p0Y;

            // Z is 0 in every branch, so the result is the plan foot, not a point at the height of
            // the line or of P.
            perpendicularPoint = new XYZ(perpenX, perpenY, 0);
            return perpendicularPoint;
        }

        /// <summary>
        /// 根据标高，获取参考平面直线
        /// </summary>
        /// <param name="rfPlane"></param>
        /// <param name="elemZ"></param>
        /// <returns></returns>
        public static Line GetReferencePlaneLine(ReferencePlane rfPlane, double elemZ)
        {
            // 确定参考平面的端点一
            XYZ point1 = new XYZ(rfPlane.BubbleEnd.X, rfPlane.BubbleEnd.Y, elemZ);

            // 确定参考平面的端点二
            XYZ point2 = new XYZ(rfPlane.FreeEnd.X, rfPlane.FreeEnd.Y, elemZ);

            // 确定参考平面直线
            Line rfPlaneLine = Line.CreateBound(point1, point2);

            // Both ends of the reference plane are moved to height elemZ, so the line lies at the
            // element's elevation. If BubbleEnd and FreeEnd share X and Y, the two points coincide
            // and Line.CreateBound cannot build the line.
            return rfPlaneLine;
        }
        /// <summary>
        /// 计算两条相互平行的直线距离
        /// </summary>
        /// <param name="_lineA"></param>
        /// <param name="_lineB"></param>
        /// <returns></returns>
        public static double GetDistanceBetweenTwoLine(Line _lineA, Line _lineB)
        {
            // 线_lineA的方向向量
            XYZ vecLineA = _lineA.Direction;

            // 线_lineB的方向向量
            XYZ vecLineB = _lineB.Direction;

            // vecLineA的反向量与vecLineB的夹角
            double angle = Math.Round(vecLineA.Negate().AngleTo(vecLineB), 2);

            // 获取vecLineA与vecLineB的夹角
            double angleNormal = Math.Round(vecLineA.AngleTo(vecLineB), 2);

            // AngleTo returns radians in 0..π; after rounding to two places, any angle below 0.005
            // counts as 0. Testing the direction and its negation accepts lines pointing the same
            // way or opposite ways. Example: directions (1,0,0) and (−1,0,0) give angleNormal π
            // but angle 0, so they count as parallel.
            if (angleNormal == 0 || angle == 0)
            {
                // 构件线是参考平面线的标准线，因此计算偏移值时，参考线为参考平面线
                double distance = _lineA.Distance(_lineB.Origin);

                return distance;
            }
            else
            {
                TaskDialog.Show("GARRARIX", "两个平面或直线不平行！");
                // Non-parallel input returns 0 after the dialog, the same value that coincident
                // parallel lines give, so callers cannot tell the two apart by the result alone.
                return 0;
            }
        }
        /// <summary>
        /// 获取构件的底部高度
        /// </summary>
        public static double GetZValueOfBottomFace(Element elem)
        {
            // Stays 0 when no downward-facing planar face is found, so 0 is also the result for an
            // element without one.
            double zValue = 0;
            try
            {
                // A non-FamilyInstance gives null here, and the call below then throws into the
                // catch, which rethrows.
                FamilyInstance fi = elem as FamilyInstance;
                Autodesk.Revit.DB.Options options1 = new Autodesk.Revit.DB.Options();
                options1.ComputeReferences = true;
                // Medium detail here, unlike the Fine level used by the marker-arc and line
                // lookups.
                options1.DetailLevel = ViewDetailLevel.Medium;
                GeometryElement geque1 = fi.get_Geometry(options1);

                foreach (GeometryObject gmObject in geque1)
                {
                    // 1.若是一个几何图形实例
                    GeometryInstance gmInstance1 = gmObject as GeometryInstance;

                    if (null != gmInstance1)
                    {
                        GeometryElement gmInstanceBase1 = gmInstance1.GetInstanceGeometry();

                        foreach (GeometryObject gmBaseObject in gmInstanceBase1)
                        {
                            // 2.确定各几何图形中的实体
                            Solid solid = gmBaseObject as Solid;
                            if (null != solid && solid.Faces.Size > 0)
                            {
                                PlanarFace planarFace = null;

                                foreach (Face f in solid.Faces)
                                {
                                    planarFace = f as PlanarFace;
                                    if (null != planarFace)
                                    {
                                        // 平面的法向量的X,Y轴值为0
                                        if (Math.Abs(planarFace.FaceNormal.X) < 0.01 && Math.Abs(planarFace.FaceNormal.Y) < 0.01 && planarFace.FaceNormal.Z < 0)
                                        {
                                            // Origin.Z of a horizontal face is that face's
                                            // elevation. The break leaves only the face loop, so a
                                            // later solid with a downward face overwrites this
                                            // value.
                                            zValue = planarFace.Origin.Z;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Second pass over the top-level objects, for solids not wrapped in a
                // GeometryInstance; a value found here overwrites the one from the first pass.
                foreach (GeometryObject gmBaseObject in geque1)
                {
                    // 2.确定各几何图形中的实体
                    Solid solid = gmBaseObject as Solid;
                    if (null != solid && solid.Faces.Size > 0)
                    {
                        PlanarFace planarFace = null;

                        foreach (Face f in solid.Faces)
                        {
                            planarFace = f as PlanarFace;
                            if (null != planarFace)
                            {
                                // 平面的法向量的X,Y轴值为0
                                if (Math.Abs(planarFace.FaceNormal.X) < 0.01 && Math.Abs(planarFace.FaceNormal.Y) < 0.01 && planarFace.FaceNormal.Z < 0)
                                {
                                    zValue = planarFace.Origin.Z;
                                    break;
                                }
                            }
                        }
                    }
                }
                return zValue;
            }
            catch (Exception ex)
            {
                // Rethrows unchanged; the catch adds no handling.
                throw;
            }

        }
        /// <summary>
        /// 构造带式支吊架标高参照点
        /// </summary>
        public static XYZ FindBeamHangerBasePoint(FamilyInstance fi)
        {
            // 构造标高点参照
            double markerRadiusMm = 1;

            // 参照点
            XYZ point = null;

            Autodesk.Revit.DB.Options options1;
            options1 = new Autodesk.Revit.DB.Options();
            options1.ComputeReferences = true;
            options1.DetailLevel = ViewDetailLevel.Fine;
            try
            {
                GeometryElement geque1 = fi.get_Geometry(options1);
                System.Collections.IEnumerator ie1 = geque1.GetEnumerator();
                while (ie1.MoveNext())
                {
                    GeometryInstance gmInstance1 = ie1.Current as GeometryInstance;
                    if (null != gmInstance1)
                    {
                        GeometryElement gmInstanceBase1 = gmInstance1.GetInstanceGeometry();
                        System.Collections.IEnumerator ie2 = gmInstanceBase1.GetEnumerator();
                        while (ie2.MoveNext())
                        {
                            Arc l = ie2.Current as Arc;
                            if (null != l)
                            {
                                // Same search as FindHeightBasePoint with the marker fixed at 1
                                // mm; the last matching arc wins, and null means no arc of that
                                // radius was found.
                                if (Math.Round(l.Radius * 304.8, 2) == markerRadiusMm)
                                {
                                    point = l.Center;
                                }
                            }
                        }
                    }
                }
                return point;
            }
            catch (Exception ex)
            {
                TaskDialog.Show("GARRARIX", "RotateHanger\n" + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// 获取吊架辅助线
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        public static IList<Line> GetHangerAuxiliaryLine(FamilyInstance fi)
        {
            IList<Line> lineList = new List<Line>();
            #region 获取吊架族中的全部直线
            Autodesk.Revit.DB.Options options1;
            options1 = new Autodesk.Revit.DB.Options();
            options1.ComputeReferences = true;
            // Medium detail, unlike the Fine level used by GetBaseLineOfHanger.
            options1.DetailLevel = ViewDetailLevel.Medium;
            try
            {
                GeometryElement geque1 = fi.get_Geometry(options1);
                System.Collections.IEnumerator ie1 = geque1.GetEnumerator();
                while (ie1.MoveNext())
                {
                    GeometryInstance gmInstance1 = ie1.Current as GeometryInstance;
                    if (null != gmInstance1)
                    {
                        // Instance geometry places the collected lines in model coordinates.
                        GeometryElement gmInstanceBase1 = gmInstance1.GetInstanceGeometry();
                        System.Collections.IEnumerator ie2 = gmInstanceBase1.GetEnumerator();
                        while (ie2.MoveNext())
                        {
                            Line l = ie2.Current as Line;

                            if (null != l)
                            {
                                lineList.Add(l);
                            }
                        }
                    }
                }
                // Eight is the number of lines GetHangerLimbCurve chains into the arm outline.
                // With fewer lines, the user is shown a message and null is returned, so callers
                // must check for null.
                if (lineList.Count < 8)
                {
                    TaskDialog.Show("GARRARIX", "请补充吊架族的吊臂轮廓辅助线！");
                    return null;
                }
                return lineList;
            }
            catch (Exception ex)
            {
                // The message is shown and the exception rethrown, so callers still receive it.
                TaskDialog.Show("GARRARIX", "GetHangerAuxiliaryLine\n" + ex.Message);
                throw;
            }
            #endregion
        }
        /// <summary>
        /// 获取吊架吊臂轮廓
        /// </summary>
        public static IList<CurveLoop> GetHangerLimbCurve(IList<Line> lineList, Line line11)
        {
            // Counts line11 as the first link; each of the seven searches below adds one when it
            // finds the next line.
            int lineCount = 1;
            IList<CurveLoop> curveLoopList = new List<CurveLoop>();
            CurveLoop curve = new CurveLoop();
            Line lineB = null;
            Line lineC = null;
            Line lineD = null;
            Line lineE = null;
            Line lineF = null;
            Line lineG = null;
            Line lineH = null;
            #region 获取吊架吊臂轮廓
            try
            {
                foreach (Line l in lineList)
                {
                    // A line follows the previous one when its start lies within 0.1 ×
                    // LibGlobal.MmToFeet of the previous line's end. The first such line in list
                    // order is taken, and only start-to-end joins are tested, so every line must
                    // run in the same direction around the outline.
                    if (l.GetEndPoint(0).DistanceTo(line11.GetEndPoint(1)) < 0.1 * LibGlobal.MmToFeet)
                    {
                        lineB = l;
                        lineCount++;
                        break;
                    }
                }
                foreach (Line l in lineList)
                {
                    // If the previous search failed, lineB is null and nothing more is found, so
                    // the count check below shows the error.
                    if (null != lineB && l.GetEndPoint(0).DistanceTo(lineB.GetEndPoint(1)) < 0.1 * LibGlobal.MmToFeet)
                    {
                        lineC = l;
                        lineCount++;
                        break;
                    }
                }
                foreach (Line l in lineList)
                {
                    if (null != lineC && l.GetEndPoint(0).DistanceTo(lineC.GetEndPoint(1)) < 0.1 * LibGlobal.MmToFeet)
                    {
                        lineD = l;
                        lineCount++;
                        break;
                    }
                }
                foreach (Line l in lineList)
                {
                    if (null != lineD && l.GetEndPoint(0).DistanceTo(lineD.GetEndPoint(1)) < 0.1 * LibGlobal.MmToFeet)
                    {
                        lineE = l;
                        lineCount++;
                        break;
                    }
                }
                foreach (Line l in lineList)
                {
                    if (null != lineE && l.GetEndPoint(0).DistanceTo(lineE.GetEndPoint(1)) < 0.1 * LibGlobal.MmToFeet)
                    {
                        lineF = l;
                        lineCount++;
                        break;
                    }
                }
                foreach (Line l in lineList)
                {
                    if (null != lineF && l.GetEndPoint(0).DistanceTo(lineF.GetEndPoint(1)) < 0.1 * LibGlobal.MmToFeet)
                    {
                        lineG = l;
                        lineCount++;
                        break;
                    }
                }
                foreach (Line l in lineList)
                {
                    if (null != lineG && l.GetEndPoint(0).DistanceTo(lineG.GetEndPoint(1)) < 0.1 * LibGlobal.MmToFeet)
                    {
                        lineH = l;
                        lineCount++;
                        break;
                    }
                }
                // Eight means line11 and lineB through lineH were all found; they are appended in
                // chain order so each curve starts where the previous one ends.
                if (lineCount == 8)
                {
                    curve.Append(line11);
                    curve.Append(lineB);
                    curve.Append(lineC);
                    curve.Append(lineD);
                    curve.Append(lineE);
                    curve.Append(lineF);
                    curve.Append(lineG);
                    curve.Append(lineH);
                    curveLoopList.Add(curve);
                    return curveLoopList;
                }
                else
                {
                    // Any break in the chain leaves lineCount below 8, so the user is warned and
                    // null is returned.
                    TaskDialog.Show("GARRARIX", "吊架族吊臂辅助线有误，请复核！");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged; the catch adds no handling.
                throw;
            }
            #endregion
        }
    }
}
