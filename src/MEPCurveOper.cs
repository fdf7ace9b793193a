/*
 * Measures groups of MEP runs (ducts, cable trays and pipes) so that one hanger can span them. It
 * finds the total width across a group, the centre of that width, and the lowest bottom elevation.
 * For tilted groups it finds the points where each run crosses a reference plane. The width and
 * centre methods read only the first and last runs of a list as the two outer runs, so the list
 * order across the group matters; each outer run adds MEPAdditionalWidth, its half width plus a
 * margin of 50 * LibGlobal.MmToFeet. GetPointOfFloorFace casts a ray upward in a linked model to
 * find the face a hanger must reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
namespace SelvaNix
{
    internal class MEPCurveOper
    {
        /// <summary>
        /// 不管是横向还是纵向管线，获得所有管线的宽度
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        public static double GetSumOfALLMEPWidth(IList<Element> elemList)
        {
            try
            {
                double outerDiameter = 0;
                // The first element alone decides the orientation, and an empty list makes First
                // throw into the dialog below. An element that is not an MEPCurve reaches the
                // angle helpers as null.
                Element element = elemList.First();
                MEPCurve mepCurve = element as MEPCurve;
                //与X轴的夹角大小
                double cosByX = MEPCurveAngle.GetCosByX(mepCurve);
                //与Y轴的夹角大小
                double cosByY = MEPCurveAngle.GetCosByY(mepCurve);
                // Math.Round rounds to the nearest whole number, so any cosine with an absolute
                // value up to 0.5 counts as zero, meaning the run is at least 60 degrees off that
                // axis.
                if (Math.Round(cosByY) == 0)//纵向
                {
                    Element startElement = elemList.First();
                    Element endElement = elemList.Last();
                    double startElementY = ElemGeometry.HorizontalMEPCurveYValue(startElement);
                    double endElementY = ElemGeometry.HorizontalMEPCurveYValue(endElement);
                    //起点管线的附加宽度
                    double startMepAdditionalWidth = MEPAdditionalWidth(startElement);
                    //终点管线的附加宽度
                    double endMepAdditionalWidth = MEPAdditionalWidth(endElement);
                    // Example: outer runs at Y 0 and Y 2 feet with margins of 0.3 and 0.5 give 2 +
                    // 0.3 + 0.5 = 2.8 feet. Runs lying between the outer two do not change the
                    // result.
                    outerDiameter = Math.Abs(startElementY - endElementY) + startMepAdditionalWidth
                                 + endMepAdditionalWidth;
                }
                else if (Math.Round(cosByX) == 0)//横向
                {
                    // This is the same sum measured along X, used when the run's cosine with X
                    // rounds to zero.
                    Element startElement = elemList.First();
                    Element endElement = elemList.Last();
                    double startElementX = ElemGeometry.VerticalMEPCurveXValue(startElement);
                    double endElementX = ElemGeometry.VerticalMEPCurveXValue(endElement);
                    //起点管线的附加宽度
                    double startMepAdditionalWidth = MEPAdditionalWidth(startElement);
                    //终点管线的附加宽度
                    double endMepAdditionalWidth = MEPAdditionalWidth(endElement);
                    outerDiameter = Math.Abs(startElementX - endElementX) + startMepAdditionalWidth
                                 + endMepAdditionalWidth;
                }
                // If neither cosine rounds to zero, as for a run near 45 degrees where both are
                // about 0.707, no branch runs and 0 is returned.
                return outerDiameter;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.GetSumOfALLMEPWidth" + '\n' + e.Message);
                throw;
            }
        }



        /// <summary>
        /// 获得倾斜管线的空间高度范围
        /// </summary>
        /// <param name="_intersectMEPCurveList"></param>
        /// <returns></returns>
        public static double GetSumOfTiltedMEPWidth(IList<IntersectMEPCurve> _intersectMEPCurveList)
        {
            try
            {
                double outerDiameter = 0;
                IntersectMEPCurve firstItem = _intersectMEPCurveList.First();
                IntersectMEPCurve lastItem = _intersectMEPCurveList.Last();
                Element startElement = firstItem.Elem;
                Element endElement = lastItem.Elem;
                double startMepAdditionalWidth = MEPAdditionalWidth(startElement);
                double endMepAdditionalWidth = MEPAdditionalWidth(endElement);
                // Takes the straight-line distance between where the first and last runs cross the
                // plane, so it works for runs in any direction. A null intersect point on the
                // first item makes DistanceTo throw.
                XYZ startPoint = firstItem.IntersectPoint;
                XYZ endPoint = lastItem.IntersectPoint;
                double distance = startPoint.DistanceTo(endPoint);
                // Example: intersect points 2 feet apart with margins of 0.3 and 0.5 give 2.8
                // feet.
                outerDiameter = distance + startMepAdditionalWidth + endMepAdditionalWidth;
                return outerDiameter;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.GetSumOfTiltedMEPWidth" + '\n' + e.Message);
                throw;
            }
        }


        /// <summary>
        /// 计算所有管线横向Y中心值 
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        public static double GetYValueOfALLMEPWidth(IList<Element> elemList)
        {
            try
            {
                double yValue = 0;
                Element startElement = elemList.First();
                Element endElement = elemList.Last();
                double startElementY = ElemGeometry.HorizontalMEPCurveYValue(startElement);
                double endElementY = ElemGeometry.HorizontalMEPCurveYValue(endElement);
                //起点管线的附加宽度
                double startMepAdditionalWidth = MEPAdditionalWidth(startElement);
                //终点管线的附加宽度
                double endMepAdditionalWidth = MEPAdditionalWidth(endElement);
                // Takes the midpoint between the low edge (start Y minus its margin) and the high
                // edge (end Y plus its margin), which assumes the last run has the larger Y.
                // Example: start Y 0 with margin 0.3 and end Y 2 with margin 0.5 give (2.5 + -0.3)
                // / 2 = 1.1.
                yValue = (endElementY + endMepAdditionalWidth + startElementY - startMepAdditionalWidth) / 2;
                return yValue;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.GetYValueOfALLMEPWidth" + '\n' + e.Message);
                throw;
            }
        }

        /// <summary>
        /// 计算所有管线纵向X中心值 
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        public static double GetXValueOfALLMEPWidth(IList<Element> elemList)
        {
            try
            {
                double xValue = 0;
                Element startElement = elemList.First();
                Element endElement = elemList.Last();
                double startElementX = ElemGeometry.VerticalMEPCurveXValue(startElement);
                double endElementX = ElemGeometry.VerticalMEPCurveXValue(endElement);
                //起点管线的附加宽度
                double startMepAdditionalWidth = MEPAdditionalWidth(startElement);
                //终点管线的附加宽度
                double endMepAdditionalWidth = MEPAdditionalWidth(endElement);
                // Takes the same midpoint along X, assuming the last run has the larger X.
                // Example: start X 0 with margin 0.3 and end X 2 with margin 0.5 give 1.1.
                xValue = (startElementX - startMepAdditionalWidth + endElementX + endMepAdditionalWidth) / 2;
                return xValue;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.GetXValueOfALLMEPWidth" + '\n' + e.Message);
                throw;
            }
        }

        /// <summary>
        /// MEP到椭圆形吊架边界的距离,为后续MEP占满整个椭圆做准备
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static double MEPAdditionalWidth(Element elem)
        {
            try
            {
                double additionalWidth = 0;
                // For a duct, its width across the run. Any category other than duct, tray or
                // pipe gives 0, so it adds no margin.
                if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves)
                {
                    // If the element lacks this parameter, get_Parameter returns null and the
                    // AsDouble call throws into the catch below.
                    Parameter ductWidthPar = elem.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                    double ductWidth = ductWidthPar.AsDouble();
                    //风管附加宽度
                    additionalWidth = ductWidth / 2 + 50 * LibGlobal.MmToFeet;
                }
                else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray)
                {
                    Parameter cableTrayWidthPar = elem.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
                    double cableTrayWidth = cableTrayWidthPar.AsDouble();
                    //桥架附加宽度
                    additionalWidth = cableTrayWidth / 2 + 50 * LibGlobal.MmToFeet;
                }
                else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves)
                {
                    // Pipes use the nominal diameter parameter here, while TheThickPipe reads the
                    // outer diameter.
                    Parameter pipeWidthPar = elem.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    double pipeWidth = pipeWidthPar.AsDouble();
                    //水管附加宽度
                    additionalWidth = pipeWidth / 2 + 50 * LibGlobal.MmToFeet;
                }
                // Example: a duct 1.0 foot wide gives 0.5 + 50 * LibGlobal.MmToFeet. All lengths
                // are in Revit internal feet.
                return additionalWidth;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.MEPAdditionalWidth" + "\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// 计算绝对高程
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        public static double GetZValueOfALLMEPWidth(IList<Element> elemList)
        {
            double zValue = 0;
            try
            {
                // When a tray is present, only the lowest tray sets the level and pipes are
                // ignored. Otherwise every element must be a pipe or a duct.
                if (HaveCableTray(elemList))
                {
                    // OneCableTray picks the tray with the lowest bottom-elevation parameter. It
                    // returns null only when every tray's value is 10000 or more; the cast then
                    // gives null and get_Parameter throws into the catch.
                    CableTray oneCableTray = OneCableTray(elemList) as CableTray;
                    Parameter eleHeightPar = oneCableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);
                    double halfCableTrayHeight = eleHeightPar.AsDouble() / 2;
                    //获得该线起点的Z坐标就ok
                    LocationCurve eleLocationCurve = oneCableTray.Location as LocationCurve;
                    XYZ eleStartPoint = eleLocationCurve.Curve.GetEndPoint(0);
                    // The centre Z at the start point minus half the height gives the tray bottom
                    // at that end. Example: a start Z of 10 and a height of 0.4 give 9.8.
                    zValue = eleStartPoint.Z - halfCableTrayHeight;
                }
                else
                {
                    zValue = TheThickPipe(elemList);
                }
                return zValue;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.GetZValueOfALLMEPWidth" + "\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// 这些MEP构件中是否有桥架
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        public static bool HaveCableTray(IList<Element> elemList)
        {
            bool includeCableTray = false;
            // Stops at the first tray found; an empty list gives false.
            foreach (var item in elemList)
            {
                if (item.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray)
                {
                    includeCableTray = true;
                    break;
                }
            }
            return includeCableTray;
        }

        /// <summary>
        /// 这些MEP构件中是否只有桥架
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        public static bool IsOnlyCableTray(IList<Element> elemList)
        {
            bool onlyCableTray = true;
            // Stops at the first element that is not a tray; an empty list gives true.
            foreach (var item in elemList)
            {
                if (item.Category.Id.IntegerValue != (int)BuiltInCategory.OST_CableTray)
                {
                    onlyCableTray = false;
                    break;
                }
            }
            return onlyCableTray;
        }

        /// <summary>
        /// 得到这些位置中桥架的底标高最小的那一个
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        public static Element OneCableTray(IList<Element> elemList)
        {
            IList<Element> cableTrays = new List<Element>();

            foreach (Element elem in elemList)
            {
                if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray)
                {
                    cableTrays.Add(elem);
                }
            }
            Element theOneCableTray = null;
            // This is the start value for a running minimum. A tray is picked only if its bottom
            // elevation is below 10000, and ties keep the earlier tray because the comparison is
            // strict.
            double theMaxZValue = 10000;
            double theTempZValue = 0;
            foreach (Element elem in cableTrays)
            {
                theTempZValue = elem.get_Parameter(BuiltInParameter.RBS_CABLETRAY_BOTTOM_ELEVATION).AsDouble();
                if (theTempZValue < theMaxZValue)
                {
                    theOneCableTray = elem;
                    theMaxZValue = theTempZValue;
                }
            }
            // Returns null when elemList holds no cable tray.
            return theOneCableTray;
        }


        /// <summary>
        /// 暖通和水管中，直径最大的管线的外表面的标高
        /// </summary>
        /// <param name="elemList"></param>
        /// <returns></returns>
        public static double TheThickPipe(IList<Element> elemList)
        {
            // This is the running minimum; an empty list returns it unchanged as double.MaxValue.
            double theMaxZValue = double.MaxValue;
            double theTempDiameter = 0;
            LocationCurve theTempLocationCurve = null;
            XYZ theTempStartPoint = null;
            double theTempZValue = 0;
            try
            {
                foreach (Element elem in elemList)
                {
                    // A duct's height stands for the outer diameter. This throws if an element
                    // has neither, for example a tray.
                    theTempDiameter = elem.get_Parameter(elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves
                        ? BuiltInParameter.RBS_CURVE_HEIGHT_PARAM : BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
                    // Each element's bottom is its start-point Z minus half its outer size. The
                    // lowest bottom of all elements is returned, whichever element is thickest.
                    theTempLocationCurve = elem.Location as LocationCurve;
                    theTempStartPoint = theTempLocationCurve.Curve.GetEndPoint(0);
                    // Example: a pipe at Z 10 with an outer diameter of 0.5 gives 9.75, and a duct
                    // at Z 10.2 with a height of 1.0 gives 9.7, so 9.7 is returned.
                    theTempZValue = theTempStartPoint.Z - theTempDiameter / 2;
                    if (theTempZValue < theMaxZValue)
                    {
                        theMaxZValue = theTempZValue;
                    }
                }
                return theMaxZValue;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.TheThickPipe" + "\n" + e.Message);
                throw;
            }
        }



        /// <summary>
        /// 根据MEP元素和参考平面，找到该管线上与该参考平面相交的点
        /// </summary>
        /// <param name="elemList"></param>
        /// <param name="rfPlane"></param>
        /// <returns></returns>
        public static IList<IntersectMEPCurve> IntersectMEPCurveList(IList<Element> elemList, ReferencePlane rfPlane)
        {
            try
            {
                IList<IntersectMEPCurve> list = new List<IntersectMEPCurve>();
                foreach (Element elem in elemList)
                {
                    LocationCurve locCurve = elem.Location as LocationCurve;
                    // The plane's bubble and free ends are dropped to this run's start Z, so the
                    // test line lies at that height before IntersectionPoint flattens the run onto
                    // it as well.
                    double zVal = locCurve.Curve.GetEndPoint(0).Z;
                    XYZ buEnd = new XYZ(rfPlane.BubbleEnd.X, rfPlane.BubbleEnd.Y, zVal);
                    XYZ freeEnd = new XYZ(rfPlane.FreeEnd.X, rfPlane.FreeEnd.Y, zVal);
                    Line line = Line.CreateBound(buEnd, freeEnd);
                    // The point can be null when the run's plan projection misses the plane's
                    // bounded extent. Such items are still added, and the list keeps the input
                    // order.
                    XYZ intersectPoint = IntersectionPoint(elem, line);
                    IntersectMEPCurve in_MEPCurve = new IntersectMEPCurve(intersectPoint, elem);
                    list.Add(in_MEPCurve);
                }
                return list;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.IntersectMEPCurveList" + "\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// MEPCurve和参考平面的交点
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="_line"></param>
        /// <returns></returns>
        public static XYZ IntersectionPoint(Element elem, Line _line)
        {
            try
            {
                IntersectionResultArray in_IntersectPoint = new IntersectionResultArray();
                LocationCurve cureve = elem.Location as LocationCurve;
                Line elemLine = cureve.Curve as Line;
                // Only the two endpoints are used, so a curved run is replaced by the straight
                // chord between them.
                XYZ point1 = cureve.Curve.GetEndPoint(0);
                XYZ point2 = cureve.Curve.GetEndPoint(1);
                // Both endpoints are moved to the test line's Z, so the crossing is found in plan
                // and returned at that Z. A vertical run collapses to a single point, and
                // CreateBound throws.
                double zVal = _line.Origin.Z;
                XYZ new_point1 = new XYZ(point1.X, point1.Y, zVal);
                XYZ new_point2 = new XYZ(point2.X, point2.Y, zVal);
                Line new_elemLine = Line.CreateBound(new_point1, new_point2);
                SetComparisonResult sResult = new_elemLine.Intersect(_line, out in_IntersectPoint);
                XYZ iPoint = null;
                // A Disjoint result or an empty result array leaves null; otherwise the first
                // result is returned.
                if (sResult != SetComparisonResult.Disjoint)
                {
                    if (!in_IntersectPoint.IsEmpty)
                    {
                        iPoint = in_IntersectPoint[0].XYZPoint;
                    }
                }
                return iPoint;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.IntersectionPoint" + "\n" + e.Message);
                throw;
            }
        }



        /// <summary>
        ///将IntersectMEPCurve类型列表转换成Element类型列表
        /// </summary>
        /// <param name="_intersectMEPCurveList"></param>
        /// <returns></returns>
        public static IList<Element> IntersectionMEPCurveToElement(IList<IntersectMEPCurve> _intersectMEPCurveList)
        {
            IList<Element> elemList = new List<Element>();
            // Keeps the input order, so First and Last still give the outer runs for the width
            // methods.
            foreach (var item in _intersectMEPCurveList)
            {
                elemList.Add(item.Elem);
            }
            return elemList;
        }


        /// <summary>
        /// 当存在倾斜管道时，计算倾斜管道段吊架中心点
        /// </summary>
        /// <param name="_intersectMEPCurveList"></param>
        /// <returns></returns>
        public static XYZ FindCenterPointOfTiltedElements(IList<IntersectMEPCurve> _intersectMEPCurveList)
        {
            try
            {
                IntersectMEPCurve firstItem = _intersectMEPCurveList.First();
                IntersectMEPCurve lastItem = _intersectMEPCurveList.Last();
                XYZ startPoint = firstItem.IntersectPoint;
                XYZ endPoint = lastItem.IntersectPoint;
                double distance = startPoint.DistanceTo(endPoint);
                Element startElement = firstItem.Elem;
                Element endElement = lastItem.Elem;
                double startMepAdditionalWidth = MEPAdditionalWidth(startElement);
                double endMepAdditionalWidth = MEPAdditionalWidth(endElement);
                //方向向量
                double p = (startPoint.X - endPoint.X) / distance;
                double q = (startPoint.Y - endPoint.Y) / distance;
                double s = (startPoint.Z - endPoint.Z) / distance;
                double start_X = startPoint.X + p * startMepAdditionalWidth;
                double start_Y = startPoint.Y + q * startMepAdditionalWidth;
                double start_Z = startPoint.Z + s * startMepAdditionalWidth;
                XYZ start_tiltedPoint = new XYZ(start_X, start_Y, start_Z);

                //方向向量
                double p_p = (endPoint.X - startPoint.X) / distance;
                double q_q = (endPoint.Y - startPoint.Y) / distance;
                double s_s = (endPoint.Z - startPoint.Z) / distance;
                double end_X = endPoint.X + p_p * endMepAdditionalWidth;
                double end_Y = endPoint.Y + q_q * endMepAdditionalWidth;
                double end_Z = endPoint.Z + s_s * endMepAdditionalWidth;
                // Example: start (0,0,0) and end (2,0,0) with margins of 0.3 and 0.5 give edges at
                // (-0.3,0,0) and (2.5,0,0) and a centre at (1.1,0,0).
                XYZ end_tiltedPoint = new XYZ(end_X, end_Y, end_Z);
                // This is the midpoint of the two outer edges: each intersect point moved outward
                // by its run's margin, so it is the centre of the width.
                return new XYZ((start_tiltedPoint.X + end_tiltedPoint.X) / 2,
                              (start_tiltedPoint.Y + end_tiltedPoint.Y) / 2,
                              (start_tiltedPoint.Z + end_tiltedPoint.Z) / 2);
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.FindCenterPointOfTiltedElements" + "\n" + e.Message);
                throw;
            }
        }


        /// <summary>
        /// 找到链接模型中离管道最近的楼板点
        /// </summary>
        /// <param name="linkDoc"></param>
        /// <param name="basePoint"></param>
        public static XYZ GetPointOfFloorFace(Document linkDoc, XYZ basePoint)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(linkDoc);
                // Uses the first 3D view in the linked document that is not a template; First
                // throws if there is none.
                View3D view3d = collector.OfClass(typeof(View3D)).Cast<View3D>().First(v3 => !v3.IsTemplate);
                // The ray points straight up, so only faces above basePoint can be hit.
                XYZ direction = new XYZ(0, 0, 10000);
                ElementClassFilter floorFilter = new ElementClassFilter(typeof(Floor));
                ElementClassFilter stairsFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Architecture.Stairs));
                ElementCategoryFilter rampFilter = new ElementCategoryFilter(BuiltInCategory.OST_Ramps);
                // Floors are searched first, then stairs, then ramps. A later category is tried
                // only when the earlier one has no hit, so a floor far above wins over a nearer
                // stair.
                ReferenceIntersector refIntersector = new ReferenceIntersector(floorFilter, FindReferenceTarget.Face, view3d);
                ReferenceWithContext referenceWithContext = refIntersector.FindNearest(basePoint, direction);
                if (referenceWithContext == null)
                {
                    refIntersector = new ReferenceIntersector(stairsFilter, FindReferenceTarget.Face, view3d);
                    referenceWithContext = refIntersector.FindNearest(basePoint, direction);
                    if (referenceWithContext == null)
                    {
                        refIntersector = new ReferenceIntersector(rampFilter, FindReferenceTarget.Face, view3d);
                        referenceWithContext = refIntersector.FindNearest(basePoint, direction);
                        if (referenceWithContext == null)
                        {
                            return null;
                        }
                    }
                }
                // Returns the hit point on the face. Null is returned when no floor, stair or ramp
                // lies above.
                return referenceWithContext.GetReference().GlobalPoint;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "MEPCurveOper.GetPointOfFloorFace" + "\n" + e.Message);
                throw;
            }
        }
    }
}
