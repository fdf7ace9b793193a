/*
 * Pairs an intersection point with the element it belongs to, as a plain holder whose two
 * properties can be read and reassigned after construction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace SelvaNix
{
    class IntersectMEPCurve
    {
        // 交点
        private XYZ _intersectPoint = null;
        // 获取交点
        public XYZ IntersectPoint
        {
            get { return _intersectPoint; }
            set { _intersectPoint = value; }
        }
        // 目标构件元素
        private Element _elem = null;
        // 获取目标构件
        public Element Elem
        {
            get { return _elem; }
            set { _elem = value; }
        }
        // 构造函数
        public IntersectMEPCurve(XYZ intersectPoint, Element elem)
        {
            IntersectPoint = intersectPoint;
            Elem = elem;
        }
    }
}
