/*
 * Places a hanger across parallel curves at any plan angle, and dimensions hangers laid out along
 * such a run. CreateSingleHanger checks that the picked plane faces along the curves, intersects
 * it with each curve, sorts the intersections by X and derives the hanger's width, centre point
 * and height from that sorted set before handing off to HangerOper for creation, sizing, rotation
 * and height. CreateDimension projects a picked point onto each hanger's base line and dimensions
 * neighbouring hangers between those projected points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace SelvaNix
{
    class TiltedArrayHanger
    {
        public static void CreateDimension(Document doc, IList<Reference> listSelRefs, XYZ pointSel)
        {
            try        // using中语句跳出时Dispose(), try...catch语句则不调用Dispose()
            {
                #region 标注类型
                FilteredElementCollector dimTypeCollector = new FilteredElementCollector(doc);
                dimTypeCollector.OfClass(typeof(DimensionType));
                DimensionType dimtype = null;
                foreach (Element elem in dimTypeCollector)
                {
                    if (elem.Name == "CT标注")
                    {
                        dimtype = doc.GetElement(elem.Id) as DimensionType;
                        break;
                    }
                }
                #endregion
                // Picked references become elements so each hanger's own geometry reference and
                // base line can be read from ElemGeometry.
                IList<Element> listSel = ElemSelFilter.ConvertToElements(doc, listSelRefs);
                IList<IntersectHanger> intersectHangerList = new List<IntersectHanger>();

                // 根据倾斜线段（选中平行电缆槽之外的）读取选中点
                foreach (Element elem in listSel)
                {
                    Reference reference = ElemGeometry.GetReferenceOfHanger(elem);
                    //   1) 调取选中吊架的BaseLine线对象
                    Line baseLine = ElemGeometry.GetBaseLineOfHanger(elem);

                    // 求吊架的baseLine与排布吊架基线的沿着电缆桥架走向的交线点
                    XYZ intersectPoint = ElemGeometry.Perpendicular(baseLine, pointSel);
                    // The projected point is both the sort key and the dimension endpoint for this
                    // hanger, so all dimensions run through the picked location.
                    IntersectHanger intersectHanger = new IntersectHanger(intersectPoint, reference);
                    intersectHangerList.Add(intersectHanger);
                }

                //按X坐标排序
                ElemArraySorting.TiltedHangerArraySorting(intersectHangerList);

                #region 此方法同类问题将多次被调用
                for (int i = 0; i < intersectHangerList.Count - 1; i++)
                {
                    ReferenceArray references = new ReferenceArray();
                    Reference r1 = intersectHangerList.ElementAt(i).RF;
                    Reference r2 = intersectHangerList.ElementAt(i + 1).RF;
                    references.Append(r1);
                    references.Append(r2);
                    // 标注对象线
                    XYZ p1 = intersectHangerList.ElementAt(i).IntersectPoint;
                    XYZ p2 = intersectHangerList.ElementAt(i + 1).IntersectPoint;
                    Line line = Line.CreateBound(p1, p2);

                    using Transaction tran = new Transaction(doc);
                    tran.Start("create Dimension");
                    Dimension dim = doc.Create.NewDimension(doc.ActiveView, line, references);
                    Parameter parameter = dim.get_Parameter(BuiltInParameter.DIM_LOCK_VALUE);
                    // DIM_LOCK_VALUE is set to 0 so the new dimension is created unlocked.
                    parameter.Set(0);
                    if (null != dimtype)
                    {
                        dim.DimensionType = dimtype;
                    }
                    tran.Commit();
                }
                #endregion
            }
            catch (Exception)
            {

                throw;
            }

        }
        /// <summary>
        /// 创建一个吊架
        /// </summary>
        public static bool CreateSingleHanger(Document doc, Document linkDoc, Autodesk.Revit.UI.Selection.Selection sel, IList<Element> selElements, ReferencePlane rfPlane, string _hangerType)
        {
            try
            {
                #region 比较MEPCurve和参考平面的法线之间的角度
                MEPCurve mepCurve = selElements.First() as MEPCurve;
                // Only the first selected curve is tested against the plane normal; the others are
                // not checked.
                if (!MEPCurveAngle.MEPCurveOrthogonalToPlane(mepCurve, rfPlane))
                {
                    TaskDialog.Show("GARRARIX", "请选择与管线垂直的平面！");
                    return false;
                }
                #endregion
                // 定义选定平面与管线选择沿长的交线，type as IntersectMEPCurve
                IList<IntersectMEPCurve> intersectMEPCurveList = MEPCurveOper.IntersectMEPCurveList(selElements, rfPlane);
                // 按X值排序
                ElemArraySorting.TiltedMEPArraySorting(intersectMEPCurveList);

                // 获取集合的总宽度读当前视图选定的是bottom alignment ，ok~！
                double sumOfTiltedMEPWidth = MEPCurveOper.GetSumOfTiltedMEPWidth(intersectMEPCurveList);
                // Same 50 mm rounding as the horizontal layout: 0.82 ft is 249.9 mm, 249.9/50 =
                // 5.0 rounds to 5, giving 250 mm, converted back with LibGlobal.MmToFeet.
                double mepWidth = Math.Round((sumOfTiltedMEPWidth * 304.8) / 50, 0) * 50 * LibGlobal.MmToFeet;
                // 获取排序后集合的中点
                XYZ refPoint = MEPCurveOper.FindCenterPointOfTiltedElements(intersectMEPCurveList);
                double xValue = refPoint.X;
                double yValue = refPoint.Y;
                // 拿到Top Align or Bottom On for sumHeight 
                IList<Element> listMEPCurves = MEPCurveOper.IntersectionMEPCurveToElement(intersectMEPCurveList);

                double zValue = MEPCurveOper.GetZValueOfALLMEPWidth(listMEPCurves);
                XYZ pointHanger = new XYZ(xValue, yValue, zValue);

                Element elem = listMEPCurves.First();
                MEPCurve sortedMEPCurve = elem as MEPCurve;
                Level level = doc.GetElement(elem.LevelId) as Level;

                bool isOnlyCableTray = MEPCurveOper.IsOnlyCableTray(listMEPCurves);

                // 按宽度寻找吊架的FamilySymbol
                FamilySymbol familySymbol = ElemParameter.FindHangerFamilySymbol(doc, mepWidth, isOnlyCableTray, _hangerType);
                if (familySymbol == null)
                {
                    return false;
                }
                // 在选定位置创建吊架实例
                FamilyInstance hanger_instance = HangerOper.CreateHanger(doc, pointHanger, familySymbol, level);
                // 放置吊架后读取assemblyHangerWidth，对此值赋新值，以吊架族水平标注与此参数相关联
                HangerOper.SetHangerWidth(doc, hanger_instance, mepWidth);
                // 旋转吊架
                HangerOper.RotateHanger(doc, hanger_instance, sortedMEPCurve, pointHanger);

                // 根据基线几何定位高度
                bool isLocationHangerHeightSuccess = HangerOper.SetHangerHeight(doc, linkDoc, hanger_instance);
                if (isLocationHangerHeightSuccess == false)
                {
                    TaskDialog.Show("GARRARIX", "吊架设置高度有误！");
                }
                return isLocationHangerHeightSuccess;
            }
            catch (Exception)
            {
                // Any exception becomes false with no dialog, unlike the explicit failure branches
                // above.
                return false;
            }
        }
    }//end of class TiltedArrayHanger
}
