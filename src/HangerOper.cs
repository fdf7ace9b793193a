/*
 * Places, turns and sizes hanger family instances in a Revit document. CreateHanger places an
 * instance at a point on a level. RotateHanger turns it about a vertical axis so it sits across an
 * MEP run, and the Set methods write width and height parameters looked up by name. Heights come
 * from the gap between anchor points on the hanger and the nearest floor, stair or ramp face above
 * them in a linked model, or from a beam's bottom face. Every method that writes opens and commits
 * its own transaction on doc, directly or through SetHangerOneHeight, so callers must not hold one
 * open on that document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace SelvaNix
{
    internal class HangerOper
    {

        /// <summary>
        /// 获得这些批量吊架的角度属性
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="selElements"></param>
        /// <returns></returns>
        public static string GetMultipleHangerAngle(Document doc, IList<Reference> selElements)
        {
            // Only the first reference decides the result, and the rest of the list is never read.
            // An empty list makes ElementAt throw.
            Reference selElementRef = selElements.ElementAt(0);
            Element elem = doc.GetElement(selElementRef);
            // The as cast yields null for an element without a point location, and reading
            // Rotation then throws a NullReferenceException.
            LocationPoint elemLocPoint = elem.Location as LocationPoint;
            // LocationPoint.Rotation is in radians, so it is turned into degrees for the checks
            // below. For example, π/2 becomes 90.
            double elemLocRotation = elemLocPoint.Rotation * 180 / Math.PI;
            // Each check allows 0.001 degree of tolerance. This method labels 90 and 270 degrees
            // "Horizontal" and 0 and 180 degrees "Vertical", with capital letters.
            if (Math.Abs(elemLocRotation - 90) < 0.001
                || Math.Abs(elemLocRotation - 270) < 0.001
                || Math.Abs(elemLocRotation - 450) < 0.001)
            {
                return "Horizontal";
            }
            else if (Math.Abs(elemLocRotation - 0) < 0.001
                || Math.Abs(elemLocRotation - 180) < 0.001
                || Math.Abs(elemLocRotation - 360) < 0.001)
            {
                return "Vertical";
            }
            else
            {
                // Any other angle, for example 45 degrees, gives null rather than a label, so
                // callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// 判断选择的吊架的角度
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="selElementRef"></param>
        /// <returns></returns>
        public static string GetSingleHangerAngleDescription(Document doc, Reference selElementRef)
        {
            Element elem = doc.GetElement(selElementRef);
            LocationPoint elemLocPoint = elem.Location as LocationPoint;
            // Uses the same degree conversion and 0.001 tolerance as GetMultipleHangerAngle, but
            // the labels are lower case and the other way round: 90 and 270 give "vertical". Any
            // other angle gives "tilted" instead of null. For example, a Rotation of π/2 is 90
            // degrees, which gives "vertical".
            double elemLocRotation = elemLocPoint.Rotation * 180 / Math.PI;
            if (Math.Abs(elemLocRotation - 90) < 0.001
                || Math.Abs(elemLocRotation - 270) < 0.001
                || Math.Abs(elemLocRotation - 450) < 0.001)
            {
                return "vertical";
            }
            else if (Math.Abs(elemLocRotation - 0) < 0.001
                || Math.Abs(elemLocRotation - 180) < 0.001
                || Math.Abs(elemLocRotation - 360) < 0.001)
            {
                return "horizontal";
            }
            else
            {
                return "tilted";
            }
        }

        /// <summary>
        /// Classifies the same way as the Reference overload but takes the instance directly; doc
        /// is not used.
        /// </summary>
        public static string GetSingleHangerAngleDescription(Document doc, FamilyInstance fi)
        {
            LocationPoint elemLocPoint = fi.Location as LocationPoint;
            double elemLocRotation = elemLocPoint.Rotation * 180 / Math.PI;
            if (Math.Abs(elemLocRotation - 90) < 0.001
                || Math.Abs(elemLocRotation - 270) < 0.001
                || Math.Abs(elemLocRotation - 450) < 0.001)
            {
                return "vertical";
            }
            else if (Math.Abs(elemLocRotation - 0) < 0.001
                || Math.Abs(elemLocRotation - 180) < 0.001
                || Math.Abs(elemLocRotation - 360) < 0.001)
            {
                return "horizontal";
            }
            else
            {
                return "tilted";
            }
        }

        /// <summary>
        /// 当该吊架是从交互界面中选择时适用   计算该吊架族的角度值  0,90
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="selElementRef"></param>
        /// <returns></returns>
        public static double GetSingleHangerAngle(Document doc, Reference selElementRef)
        {
            Element elem = doc.GetElement(selElementRef);
            LocationPoint elemLocPoint = elem.Location as LocationPoint;
            // Returns degrees; for example, a Rotation of π/2 gives 90.
            double elemLocRotation = elemLocPoint.Rotation * 180 / Math.PI;
            return elemLocRotation;
        }
        /// <summary>
        /// 当该吊架是通过程序生成的吊架时适用
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        public static double GetSingleHangerAngle(Document doc, FamilyInstance fi)
        {
            LocationPoint elemLocPoint = fi.Location as LocationPoint;
            // Unlike the Reference overload, this returns the raw Rotation in radians with no
            // conversion, so π/2 comes back as about 1.5708, not 90; doc is not used.
            double elemLocRotation = elemLocPoint.Rotation ;
            return elemLocRotation;
        }



        /// <summary>
        /// 在项目模型中放置吊架
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="hangerLocPoint"></param>
        /// <param name="hangerFamilySymbol"></param>
        /// <param name="currentLevelId"></param>
        public static FamilyInstance CreateHanger(Document doc, XYZ hangerLocPoint, FamilySymbol hangerFamilySymbol,Level currentLevelId)
        {
            try
            {
                using Transaction trans = new Transaction(doc, "create hanger");
                // If an exception is thrown after Start, the transaction is never committed, and
                // disposing it at the end of the using scope rolls the change back.
                trans.Start();
                // Revit will not place an instance of a symbol that is not active, so the symbol
                // is activated first, inside the same transaction.
                if (!hangerFamilySymbol.IsActive)
                {
                    hangerFamilySymbol.Activate();
                }
                // The instance is placed on the given level as non-structural and is returned
                // after the commit.
                FamilyInstance newHangerIns = doc.Create.NewFamilyInstance(hangerLocPoint,
                    hangerFamilySymbol, currentLevelId, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                trans.Commit();
                return newHangerIns;
            }
            catch (Exception e)
            {
                // This dialog shows the stack trace rather than the message. The exception is
                // rethrown so the caller still sees the failure.
                TaskDialog.Show("IBIMGLOBAL", "HangerOper.CreateHanger" + '\n' + e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// 转动吊架方向 
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="newHangerIns"></param>
        /// <param name="_mepCurve"></param>
        /// <param name="hangerLocPoint"></param>
        public static void RotateHanger(Document doc, FamilyInstance newHangerIns, MEPCurve _mepCurve, XYZ hangerLocPoint)
        {
            //XOY平面与管线在XY平面上投影的夹角
            double angelByXOY = MEPCurveAngle.GetAngleByX(_mepCurve);
            //YOX平面与管线在XZ平面上投影的夹角
            double angelByYOX = MEPCurveAngle.GetAngleByY(_mepCurve);
            //计算管线与X轴上方向向量夹角的余弦
            double cosByX = MEPCurveAngle.GetCosByX(_mepCurve);
            //计算管线与Y轴上方向向量夹角的余弦
            double cosByY = MEPCurveAngle.GetCosByY(_mepCurve);
            // The axis is a vertical line through the hanger point, running from Z -1000 up to the
            // point itself. Because it points upward when the point lies above -1000, positive
            // angles turn the hanger counterclockwise seen from above. CreateBound throws if the
            // point's Z is -1000, since the line would then have zero length.
            Line rotateline = Line.CreateBound(new XYZ(hangerLocPoint.X, hangerLocPoint.Y, -1000), hangerLocPoint);
            try
            {
                using Transaction trans = new Transaction(doc, "rotate hanger");
                trans.Start();
                // Rounding to 3 places makes a run whose X cosine is within about 0.001 of 1 or -1
                // count as lying along the X axis. The hanger is then given a quarter turn of π/2.
                if (Math.Round(cosByX, 3) == 1 || Math.Round(cosByX, 3) == -1)
                {
                    ElementTransformUtils.RotateElement(doc, newHangerIns.Id, rotateline, Math.PI / 2);
                }
                else if (cosByX > 0 && cosByY > 0)
                {
                    // The remaining branches pick the angle from the signs of the two cosines,
                    // that is, from the quadrant of the run's direction. Example: with both
                    // cosines positive and angelByXOY at 0.5, the turn is π/2 + 0.5, about 2.07
                    // radians.
                    ElementTransformUtils.RotateElement(doc, newHangerIns.Id, rotateline, Math.PI / 2 + angelByXOY);
                }
                else if (cosByX < 0 && cosByY > 0)
                {
                    ElementTransformUtils.RotateElement(doc, newHangerIns.Id, rotateline, angelByXOY - Math.PI / 2);
                }
                else if (cosByX < 0 && cosByY < 0)
                {
                    ElementTransformUtils.RotateElement(doc, newHangerIns.Id, rotateline, 3 * Math.PI / 2 - angelByXOY);
                }
                else if (cosByX > 0 && cosByY < 0)
                {
                    ElementTransformUtils.RotateElement(doc, newHangerIns.Id, rotateline, Math.PI / 2 - angelByXOY);
                }
                // If a cosine is exactly zero and the run is not along X, no branch matches, and
                // the commit leaves the hanger unturned.
                trans.Commit();
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "HangerOper.RotateHanger" + "\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// 设置吊架宽度
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyInstance"></param>
        /// <param name="hangerWidth"></param>
        public static void SetHangerWidth(Document doc, FamilyInstance familyInstance, double hangerWidth)
        {
            try
            {
                using Transaction trans = new Transaction(doc, "change hanger width");
                trans.Start();
                // Only the first parameter whose name matches is set. If none matches, nothing
                // changes and the empty transaction is still committed. The value is in Revit
                // internal units (feet).
                foreach (Parameter item in familyInstance.Parameters)
                {
                    if (item.Definition.Name == "吊架宽度")
                    {
                        //更改吊架宽度要大于管道才行
                        item.Set(hangerWidth);
                        break;
                    }
                }
                trans.Commit();
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "HangerOper.SetHangerWidth" + "\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// 设置吊架高度
        /// 该函数会设置两个高度
        /// 我们并不知道吊架族里存在的高度参数个数
        /// 因此我们需要先判定该吊架族的种类
        /// 再做相应处理
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="linkDoc"></param>
        /// <param name="hangerInst"></param>
        /// <returns></returns>
        public static bool SetHangerHeight(Document doc, Document linkDoc, FamilyInstance hangerInst)
        {
            bool flag = false;
            try
            {
                // Only instances of this one family name are handled. For any other family nothing
                // is written and false is returned.
                if (hangerInst.Symbol.FamilyName == "CT桥架吊架")
                {
                    flag = SetHangerTwoHeight(doc, linkDoc, hangerInst);
                }
                return flag;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "HangerOper.SetHangerHeight" + '\n' + e.Message);
                throw;
            }

        }

        /// <summary>
        /// 设置吊架的某个高度
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyInstance"></param>
        /// <param name="height"></param>
        /// <param name="heightName"></param>
        public static void SetHangerOneHeight(Document doc, FamilyInstance familyInstance, double height, string heightName)
        {
            try
            {
                using Transaction trans = new Transaction(doc, "修改吊架高度");
                // Each call opens its own transaction, so two calls in a row make two separate
                // committed changes.
                trans.Start();
                foreach (Parameter item in familyInstance.Parameters)
                {
                    // The first parameter named heightName wins. A missing name changes nothing,
                    // and the transaction still commits.
                    if (item.Definition.Name == heightName)
                    {
                        item.Set(height);
                        break;
                    }
                }
                trans.Commit();
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "HangerOper.SetHangerOneHeight" + '\n' + e.Message);
                throw;
            }
        }

        /// <summary>
        /// 桥架吊架距离天花板的距离是两个高度之和
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="linkDoc"></param>
        /// <param name="newHangerIns"></param>
        /// <returns></returns>
        public static bool SetHangerTwoHeight(Document doc, Document linkDoc, FamilyInstance newHangerIns)
        {
            try
            {
                //找到用于计算吊架高度的锚定点
                XYZ heightBasePoint1 = ElemGeometry.FindHeightBasePoint(newHangerIns, "吊架高度一");
                // Each height parameter has its own anchor point, found by
                // ElemGeometry.FindHeightBasePoint from the parameter's name.
                XYZ heightBasePoint2 = ElemGeometry.FindHeightBasePoint(newHangerIns, "吊架高度二");
                //在link模型中找到该高度锚定点附近的楼面基准点
                XYZ basePoint1 = MEPCurveOper.GetPointOfFloorFace(linkDoc, heightBasePoint1);
                // Both anchors are passed unchanged to the linked document, where
                // GetPointOfFloorFace searches upward from each for a floor, stair or ramp face.
                XYZ basePoint2 = MEPCurveOper.GetPointOfFloorFace(linkDoc, heightBasePoint2);
                //如果基准点都不存在，则返回因为不符合吊架放置条件而弹出对话框 
                if (basePoint1 == null || basePoint2 == null)
                {
                    // This dialog is shown when either anchor has nothing above it, and neither
                    // height is written in that case.
                    TaskDialog.Show("IBIMGLOBAL", "管线上方没有楼板！");
                    return false;
                }
                //最终吊架高度应该等于两个Z轴之差的绝对值
                double elemHeight1 = Math.Abs(basePoint1.Z - heightBasePoint1.Z);
                // Example: a floor point at Z 12.0 and an anchor at Z 9.5 give a height of 2.5
                // feet.
                double elemHeight2 = Math.Abs(basePoint2.Z - heightBasePoint2.Z);

                // The two writes run in separate transactions, so if the second one throws, the
                // first stays committed.
                SetHangerOneHeight(doc, newHangerIns, elemHeight1, "吊架高度一");
                SetHangerOneHeight(doc, newHangerIns, elemHeight2, "吊架高度二");

                return true;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "HangerOper.SetHangerTwoHeight" + "\n" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// 调整梁吊架底部与梁底部的间隙
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fiBeam"></param>
        /// <param name="hangerInst"></param>
        /// <returns></returns>
        public static bool SetBeamHangerHeight(Document doc, FamilyInstance fiBeam, FamilyInstance hangerInst)
        {
            try
            {
                //梁的底部Z轴值
                double z=  ElemGeometry.GetZValueOfBottomFace(fiBeam);
                //横梁吊架定位点
                XYZ basePoint = ElemGeometry.FindBeamHangerBasePoint(hangerInst);
                //最终吊架高度应该等于两个Z轴之差的绝对值
                double elemHeight = Math.Abs(z + 300 * LibGlobal.MmToFeet - basePoint.Z); 
                // The target height is the gap between the beam-bottom Z, raised by 300 *
                // LibGlobal.MmToFeet, and the beam-hanger base point. With beam bottom Z 10, base
                // point Z 8 and k standing for MmToFeet, the value written is |2 + 300k|. Only the
                // parameter named 吊架高度 is set.
                SetHangerOneHeight(doc, hangerInst, elemHeight, "吊架高度");

                // Returns true whenever no exception occurs, so the return value carries no other
                // outcome.
                return true;
            }
            catch (Exception e)
            {
                TaskDialog.Show("IBIMGLOBAL", "HangerOper.SetHangerHeight" + '\n' + e.Message);
                throw;
            }

        }
    }
}
