/*
 * Holds a point and a Revit Reference together as one value, both settable after construction,
 * with no logic beyond storing them.
 */
using Autodesk.Revit.DB;

namespace SelvaNix
{
    class IntersectHanger
    {
        public IntersectHanger(XYZ intersectPoint,Reference rf)
        {
            IntersectPoint = intersectPoint;
            RF = rf;
        }
        private XYZ _intersectPoint;
        private Reference _reference;
        public XYZ IntersectPoint
        {
            get { return _intersectPoint; }
            set { _intersectPoint = value; }
        }
        public Reference RF
        {
            get { return _reference; }
            set { _reference = value; }
        }
    }
}
