/*
 * Places hangers across parallel curves that run along the X axis, and dimensions existing hangers
 * along a horizontal line. CreateSingleHanger takes its X from a reference plane facing X and its
 * Y and Z from the curve group, picks a Generic Model type by the rounded total width, then
 * creates, sizes, rotates and raises the instance through HangerOper in that order.
 * CreateDimension sorts picked hangers by X and adds one aligned dimension between each
 * neighbouring pair.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Selection;
namespace SelvaNix
{
    class HorizontalArrayHanger
    {
        /// <summary>
        /// Every referenced element must have a LocationPoint, otherwise the cast yields null and
        /// reading Point throws; the caller's list is reordered in place by the X sort.
        /// </summary>
        public static void CreateDimension(Document doc, IList<Reference> list, XYZ point)
        {
            try
            {
                // 标注类型
                FilteredElementCollector dimTypeCollector = new FilteredElementCollector(doc);
                dimTypeCollector.OfClass(typeof(DimensionType));
                DimensionType dimtype = null;
                foreach (Element elem in dimTypeCollector)
                {
                    // The dimension style is looked up by exact name; if absent, dimtype stays
                    // null and the dimension keeps the type it was created with.
                    if (elem.Name == "CT间距尺寸1")
                    {
                        dimtype = doc.GetElement(elem.Id) as DimensionType;
                        break;
                    }
                }
                // 引用排序
                ElemArraySorting.PointSortingByX(doc, list);
                // 标注起始的点
                double yv = point.Y;
                // Each dimension point keeps the hanger's X but takes Y from the picked point and
                // Z as 0, so all dimensions sit on one horizontal line through the pick; points[i]
                // matches list[i] because it is built after sorting.
                System.Collections.ArrayList points = new System.Collections.ArrayList();
                for (int i = 0; i < list.Count; i++)
                {
                    Reference ri = list.ElementAt(i);
                    Element elem = doc.GetElement(ri);
                    LocationPoint locationPoint = (elem.Location as LocationPoint);
                    XYZ xyz = locationPoint.Point;
                    double xVal = xyz.X;
                    XYZ pt = new XYZ(xVal, yv, 0);
                    points.Add(pt);
                }
                XYZ p1 = null;
                XYZ p2 = null;
                // n hangers give n-1 dimensions, e.g. hangers at X 0, 3 and 7 give spans 0 to 3
                // and 3 to 7.
                for (int i = 0; i < list.Count-1; i++)
                {
                    ReferenceArray references = new ReferenceArray();
                    Reference r1 = list.ElementAt(i);
                    Reference r2 = list.ElementAt(i + 1);
                    Element elem_r1 = doc.GetElement(r1);
                    Element elem_r2 = doc.GetElement(r2);
                    // The dimension attaches to each hanger's own geometry reference from
                    // ElemGeometry, while the line only fixes where the dimension is drawn.
                    Reference baseRefer1 = ElemGeometry.GetReferenceOfHanger(elem_r1);
                    Reference baseRefer2 = ElemGeometry.GetReferenceOfHanger(elem_r2);
                    p1 = points[i] as XYZ;
                    p2 = points[i + 1] as XYZ;
                    Line line = Line.CreateBound(p1, p2);
                    references.Append(baseRefer1);
                    references.Append(baseRefer2);
                    using Transaction transaction = new Transaction(doc);
                    transaction.Start("createDimension");
                    Dimension dimension = doc.Create.NewDimension(doc.ActiveView, line, references);
                    if (null != dimtype)
                    {
                        dimension.DimensionType = dimtype;
                    }
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }//CreateDimension
        /// <summary>
        /// 创建一个吊架
        /// </summary>
        public static bool CreateSingleHanger(Document doc, Document linkDoc,Autodesk.Revit.UI.Selection.Selection sel, IList<Element> selElements, ReferencePlane rfPlane, string _hangerType)
        {
            try
            {
                double _planX = 0;
                // Only a plane whose normal is plus or minus X is accepted, one that cuts straight
                // across curves running along X.
                if (MEPCurveAngle.isVerticalPlane(rfPlane))
                {
                    _planX = rfPlane.GetPlane().Origin.X;       // 1) rfPlane参考平面的起始点在与中心点相交的地方，故才取usedRef.GetPlane().Origin.X；
                }
                else
                {
                    TaskDialog.Show("GARRARIX", "请选择与管线垂直的平面！");
                    return false;
                }
                // 针对横向排布吊架的music bar所有pipe排序Y
                ElemArraySorting.HorizontalElementsArraySorting(selElements);      // 排序放到后面就出问题，怪事！！

                // 所有load管线与参考平面相交点集list合并，X值排序后集合
                // 组合MEPCurve和构成MEPCurve的点
                IList<IntersectMEPCurve> intersectMEPCurveList = MEPCurveOper.IntersectMEPCurveList(selElements, rfPlane);

                // 管线集合宽度
                double sumOfMEPWidth = MEPCurveOper.GetSumOfALLMEPWidth(selElements) ;
                // Total width in feet goes to mm, is rounded to a multiple of 50 and converted
                // back. Example: 0.9 ft is 274.32 mm, 274.32/50 = 5.49 rounds to 5, giving 250 mm.
                // Math.Round uses banker's rounding, so an exact 125 mm gives 2.5, which rounds to
                // 2 and yields 100 mm.
                double mepWidth = Math.Round((sumOfMEPWidth * 304.8) / 50, 0) * 50 * LibGlobal.MmToFeet;

                double _yValue = MEPCurveOper.GetYValueOfALLMEPWidth(selElements);
                double _zValue = MEPCurveOper.GetZValueOfALLMEPWidth(selElements);
                XYZ pt = new XYZ(_planX, _yValue, _zValue);


                # region 线槽参数
                // After the Y sort this is the lowest-Y curve; its level hosts the new hanger and
                // its direction drives the rotation.
                Element elem = selElements.First();
                MEPCurve mepCurve = elem as MEPCurve;
                // 获取线槽的标高值
                Level level = doc.GetElement(elem.LevelId) as Level;
                // 判定吊架载入何种划分类型的链接族
                bool isOnlyCableTray = MEPCurveOper.IsOnlyCableTray(selElements);
                #endregion
                // 按宽度寻找吊架的FamilySymbol
                FamilySymbol familySymbol = ElemParameter.FindHangerFamilySymbol(doc, mepWidth, isOnlyCableTray, _hangerType);
                if (familySymbol == null)
                {
                    return false;
                }
                // 在选定位置创建吊架实例
                FamilyInstance hanger_instance = HangerOper.CreateHanger(doc, pt, familySymbol, level);
                // 放置吊架后读取assemblyHangerWidth，对此值赋新值，以吊架族水平标注与此参数相关联
                HangerOper.SetHangerWidth(doc, hanger_instance, mepWidth);
                // 旋转吊架
                HangerOper.RotateHanger(doc, hanger_instance, mepCurve, pt);

                // 根据基线几何定位高度
                bool isLocationHangerHeightSuccess = HangerOper.SetHangerHeight(doc, linkDoc, hanger_instance);
                if (isLocationHangerHeightSuccess == false)
                {
                    TaskDialog.Show("GARRARIX", "吊架族名称有误！");
                }
                return isLocationHangerHeightSuccess;
            }
            catch (Exception)
            {
                // Any exception from the steps above is swallowed and reported only as false, with
                // no dialog.
                return false;
            }
        }//===================图纸空间（平面视图）水平布置吊架结束！！=========================

    }//end of class HorizontalArrayHanger 
}
