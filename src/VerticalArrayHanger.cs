/*
 * Places hangers for vertically stacked MEP curves in a Revit document and dimensions them.
 * CreateSingleHanger only goes on when MEPCurveAngle.isHorizontalPlane accepts the reference
 * plane. It takes the plane's origin Y as the hanger's Y and sizes one hanger from the selection's
 * combined width. Helper classes then place, widen, rotate and raise that hanger. CreateDimension
 * chains one dimension between each adjacent pair of hanger references, each in its own
 * transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Account;

namespace SelvaNix
{
    class VerticalArrayHanger
    {
        /// <summary>
        /// 创建尺寸标注
        /// </summary>
        public static void CreateDimension(Document doc, IList<Reference> list, XYZ point)
        {
            try
            {
                FilteredElementCollector itemCollector = new FilteredElementCollector(doc);

                itemCollector.OfClass(typeof(DimensionType));
                // The first DimensionType found is the fallback, used when none has the exact name
                // below; with no dimension types at all, ElementAt(0) throws and the exception is
                // rethrown.
                DimensionType dimensionType = itemCollector.ElementAt(0) as DimensionType;
                foreach (Element item in itemCollector)
                {
                    if (item.Name == "CT间距尺寸1")
                    {
                        dimensionType = doc.GetElement(item.Id) as DimensionType;
                        break;
                    }
                }

                // The pairs below follow the list's order after this call, so the chain of
                // dimensions runs along Y.
                ElemArraySorting.PointSortingByY(doc, list);

                double pointX = point.X;
                ArrayList listPoint = new ArrayList();
                for (int i = 0; i < list.Count; i++)
                {
                    Reference reference = list.ElementAt(i);
                    Element element = doc.GetElement(reference);
                    LocationPoint locationPoint = element.Location as LocationPoint;
                    XYZ point1 = locationPoint.Point;
                    double pointY = point1.Y;
                    // Every point keeps the X of the supplied point and Z of 0, so the dimension
                    // line runs parallel to Y. For example, point.X = 10 with hangers at Y = 2 and
                    // Y = 5 gives a line from (10,2,0) to (10,5,0).
                    XYZ point2 = new XYZ(pointX, pointY, 0);
                    listPoint.Add(point2);
                }


                //尺寸标注画线
                XYZ p1 = null;
                XYZ p2 = null;
                // n references give n−1 dimensions; with zero or one reference the loop does not
                // run.
                for (int j = 0; j < list.Count - 1; j++)
                {

                    ReferenceArray refArr = new ReferenceArray();

                    Reference reference1 = list.ElementAt(j);
                    Reference reference2 = list.ElementAt(j + 1);
                    Element ele1 = doc.GetElement(reference1);
                    Element ele2 = doc.GetElement(reference2);

                    // The dimension attaches to references taken from each hanger's geometry; the
                    // picked references only supply order and position.
                    Reference realReference1 = ElemGeometry.GetReferenceOfHanger(ele1);
                    Reference realReference2 = ElemGeometry.GetReferenceOfHanger(ele2);

                    p1 = listPoint[j] as XYZ;
                    p2 = listPoint[j + 1] as XYZ;

                    // Two hangers at the same Y give coincident points, which Line.CreateBound
                    // rejects.
                    Line line = Line.CreateBound(p1, p2);

                    refArr.Append(realReference1);
                    refArr.Append(realReference2);

                    using Transaction tran = new Transaction(doc);
                    // Each dimension commits on its own, so a failure partway leaves the earlier
                    // dimensions in the model.
                    tran.Start("createDimension");


                    Dimension dimension = doc.Create.NewDimension(doc.ActiveView, line, refArr);
                    dimension.DimensionType = dimensionType;

                    tran.Commit();

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建垂直单连通长管吊架
        /// </summary>
        /// <returns>返回是否创建成功</returns>
        public static bool CreateSingleHanger(Document doc, Document linkDoc, Selection sel,
            IList<Element> selElements, ReferencePlane rfPlane, string _hangerType)
        {
            try
            {
                //获取吊架的X，Y，Z坐标
                double pointY = 0;
                // For a plane that fails the check, the user is told and nothing is created.
                if (MEPCurveAngle.isHorizontalPlane(rfPlane))
                {
                    pointY = rfPlane.GetPlane().Origin.Y;
                }
                else
                {
                    TaskDialog.Show("HangerTool", "请选择与管线垂直的平面！");
                    return false;

                }

                ElemArraySorting.VerticalElementArraySorting(selElements);
                IList<IntersectMEPCurve> mepCurveList = MEPCurveOper.IntersectMEPCurveList(selElements, rfPlane);

                //设定世界坐标点
                double totalWidth = MEPCurveOper.GetSumOfALLMEPWidth(selElements);
                // The width is converted to millimetres and rounded to a multiple of 50. For
                // example, 1.5 ft is 457.2 mm, 9.144 rounds to 9, giving 450 mm converted back to
                // feet. Math.Round sends midpoints to the even value, so 425 mm becomes 400.
                double width = Math.Round((totalWidth * 304.8) / 50) * 50 * LibGlobal.MmToFeet; //总宽度按50mm取整

                double PointX = MEPCurveOper.GetXValueOfALLMEPWidth(selElements);
                double PointZ = MEPCurveOper.GetZValueOfALLMEPWidth(selElements);

                XYZ point = new XYZ(PointX, pointY, PointZ);

                //取方向
                Element element = selElements.First();
                // The level and the rotation direction both come from the first element after
                // sorting.
                MEPCurve mepCurve = element as MEPCurve;

                Level level = doc.GetElement(element.LevelId) as Level;
                bool IsOnlyCableTray = MEPCurveOper.IsOnlyCableTray(selElements);
                FamilySymbol selectedHangerSymbol = ElemParameter.FindHangerFamilySymbol(doc, width, IsOnlyCableTray, _hangerType);
                if (selectedHangerSymbol == null)
                {
                    // No matching family symbol returns false without a message and without
                    // creating anything.
                    return false;
                }
                //生成吊架
                FamilyInstance selectedHanger = HangerOper.CreateHanger(doc, point, selectedHangerSymbol, level);
                HangerOper.SetHangerWidth(doc, selectedHanger, width);    //设定吊架尺寸
                HangerOper.RotateHanger(doc, selectedHanger, mepCurve, point);         //设定吊架旋转方向

                //设定吊架挂起高度
                // The hanger already exists at this point; a false result reports failure but
                // leaves it in the model.
                bool returnResult = HangerOper.SetHangerHeight(doc, linkDoc, selectedHanger);
                if (!returnResult)
                {
                    TaskDialog.Show("HangerTool", "吊架族名称有误！");
                }
                return returnResult;

            }
            catch (Exception)
            {
                // Any exception becomes false, including one thrown after the hanger was placed.
                return false;
            }
        }

    }
}
