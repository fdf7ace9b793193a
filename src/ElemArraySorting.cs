/*
 * Orders lists of Revit references, elements and intersection records in place, ascending by a
 * single coordinate, so later dimensioning and hanger placement can walk neighbours in order.
 * Every method uses the same exchange sort: for each position i it compares against every later
 * position j and swaps whenever the earlier value is larger, so after pass i the smallest
 * remaining value sits at i. The coordinate is re-read on every comparison rather than cached,
 * giving about n²/2 comparisons for n items.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvaNix
{
    class ElemArraySorting
    {
        /// <summary>
        /// Sorts the references by the X value ElemGeometry reports for each, modifying the
        /// caller's list. Worked example with X values 3, 1, 2: i=0 swaps with j=1 giving 1, 3, 2;
        /// i=1 swaps with j=2 giving 1, 2, 3. Lists of zero or one item skip the outer loop and
        /// stay unchanged.
        /// </summary>
        public static void PointSortingByX(Document doc, IList<Reference> list)
        {
            try
            {
                for (int i = 0; i < list.Count - 1; i++)
                {
                    for (int j = i + 1; j < list.Count; j++)
                    {
                        double r1x = ElemGeometry.GetXValueOfPoint(doc, list, i);
                        double r2x = ElemGeometry.GetXValueOfPoint(doc, list, j);
                        // Strict greater-than leaves equal values where they are, but because
                        // swaps jump over the items between i and j, the relative order of equal
                        // values can still change.
                        if (r1x > r2x)
                        {
                            Reference temp = list[i];             // 中间数据值
                            list[i] = list[j];
                            list[j] = temp;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same exchange sort as PointSortingByX, keyed on the Y value from
        /// ElemGeometry.GetYValueOfPoint.
        /// </summary>
        public static void PointSortingByY(Document doc, IList<Reference> list)
        {
            try
            {
                for (int i = 0; i < list.Count - 1; i++)
                {
                    for (int j = i + 1; j < list.Count; j++)
                    {
                        double r1y = ElemGeometry.GetYValueOfPoint(doc, list, i);
                        double r2y = ElemGeometry.GetYValueOfPoint(doc, list, j);
                        if (r1y > r2y)
                        {
                            Reference temp = list[i];             // 中间数据值
                            list[i] = list[j];
                            list[j] = temp;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Orders curves that run along X by their Y position, keyed on
        /// ElemGeometry.HorizontalMEPCurveYValue; the horizontal layout then takes the first
        /// element after this sort as its representative curve.
        /// </summary>
        public static void HorizontalElementsArraySorting(IList<Element> elemList)
        {
            try
            {
                for (int i = 0; i < elemList.Count - 1; i++)
                {
                    for (int j = i + 1; j < elemList.Count; j++)
                    {
                        double yv1 = ElemGeometry.HorizontalMEPCurveYValue(elemList[i]);
                        double yv2 = ElemGeometry.HorizontalMEPCurveYValue(elemList[j]);
                        if (yv1 > yv2)
                        {
                            Element temp = elemList[i];
                            elemList[i] = elemList[j];
                            elemList[j] = temp;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Shows the error with the method name, then rethrows with the stack trace kept,
                // so callers still see the failure.
                TaskDialog.Show("GARRARIX", "ElementArraySorting.HorizontalElementsArraySorting\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Mirror of the horizontal case for curves running along Y, keyed on the X value from
        /// ElemGeometry.VerticalMEPCurveXValue.
        /// </summary>
        public static void VerticalElementArraySorting(IList<Element> elemList)
        {
            try
            {
                for (int i = 0; i < elemList.Count - 1; i++)
                {
                    for (int j = i + 1; j < elemList.Count; j++)
                    {
                        double xv1 = ElemGeometry.VerticalMEPCurveXValue(elemList[i]);
                        double xv2 = ElemGeometry.VerticalMEPCurveXValue(elemList[j]);
                        if (xv1 > xv2)
                        {
                            Element temp = elemList[i];
                            elemList[i] = elemList[j];
                            elemList[j] = temp;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                TaskDialog.Show("GARRARIX", "ElementArraySorting.VerticalElementArraySorting\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Orders plane/curve intersection records by the X of each stored IntersectPoint; no Revit
        /// lookup is needed because the point is already on the record.
        /// </summary>
        public static void TiltedMEPArraySorting(IList<IntersectMEPCurve> intersectMEPCurveList)
        {
            try
            {
                for (int i = 0; i < intersectMEPCurveList.Count - 1; i++)
                {
                    for (int j = i + 1; j < intersectMEPCurveList.Count; j++)
                    {
                        double xv1 = intersectMEPCurveList[i].IntersectPoint.X;
                        double xv2 = intersectMEPCurveList[j].IntersectPoint.X;
                        if (xv1 > xv2)
                        {
                            IntersectMEPCurve temp = intersectMEPCurveList[i];
                            intersectMEPCurveList[i] = intersectMEPCurveList[j];
                            intersectMEPCurveList[j] = temp;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                TaskDialog.Show("GARRARIX", "ElementArraySorting.TiltedMEPArraySorting\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Same ordering for hanger intersection records, so consecutive entries can be dimensioned
        /// pairwise.
        /// </summary>
        public static void TiltedHangerArraySorting(IList<IntersectHanger> intersectHangerList)
        {
            try
            {
                for (int i = 0; i < intersectHangerList.Count - 1; i++)
                {
                    for (int j = i + 1; j < intersectHangerList.Count; j++)
                    {
                        double xv1 = intersectHangerList[i].IntersectPoint.X;
                        double xv2 = intersectHangerList[j].IntersectPoint.X;
                        if (xv1 > xv2)
                        {
                            IntersectHanger temp = intersectHangerList[i];
                            intersectHangerList[i] = intersectHangerList[j];
                            intersectHangerList[j] = temp;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }//TiltedHangerArraySorting
    }



}
