// Stand-in for Revit's API (Autodesk.Revit.DB geometry), not Revit itself: written from the calls
// of SelvaNix, it computes the geometry that a run reads back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GeometryObject
    {
        /// <summary>This object with each point moved by place, its reference naming reference.</summary>
        internal virtual GeometryObject Placed(Func<XYZ, XYZ> place, Reference reference) => this;
    }

    public abstract class Curve : GeometryObject
    {
        public Reference Reference { get; internal set; }
        public abstract XYZ GetEndPoint(int index);
    }

    public class Line : Curve
    {
        readonly XYZ start;
        readonly XYZ end;

        Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// No length check is made, so equal end points give a line whose Direction is not a
        /// number, while Revit refuses a line shorter than its tolerance.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);
        public XYZ Origin => start;
        public XYZ Direction => (end - start).Normalize();
        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;

        /// <summary>Distance from point to the nearest point of the bound line.</summary>
        public double Distance(XYZ point)
        {
            XYZ span = end - start;
            double t = Math.Clamp((point - start).DotProduct(span) / span.DotProduct(span), 0, 1);
            return point.DistanceTo(start + span * t);
        }

        /// <summary>
        /// Where two bound lines cross: Overlap with the crossing point, or Disjoint when they are
        /// parallel, skew or meet only beyond an end.
        /// </summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            // Only another line can be compared, and any other curve fails this cast, where Revit
            // compares curves of any kind.
            Line other = (Line)curve;
            XYZ d1 = end - start, d2 = other.end - other.start, w = other.start - start;
            XYZ n = d1.CrossProduct(d2);
            double nn = n.DotProduct(n);
            // Parallel lines, overlapping collinear ones included, give Disjoint here, while Revit
            // reports such overlaps as Equal, Subset or Superset.
            if (nn < 1e-18)
            {
                return SetComparisonResult.Disjoint;
            }
            double s = w.CrossProduct(d2).DotProduct(n) / nn;
            double t = w.CrossProduct(d1).DotProduct(n) / nn;
            XYZ point = start + d1 * s;
            const double eps = 1e-9;
            if (s < -eps || s > 1 + eps || t < -eps || t > 1 + eps || !point.IsAlmostEqualTo(other.start + d2 * t))
            {
                return SetComparisonResult.Disjoint;
            }
            resultArray = new IntersectionResultArray();
            resultArray.Results.Add(new IntersectionResult(point));
            return SetComparisonResult.Overlap;
        }

        internal override GeometryObject Placed(Func<XYZ, XYZ> place, Reference reference) => new Line(place(start), place(end)) { Reference = reference };
    }

    /// <summary>A full circle in a horizontal plane.</summary>
    public class Arc : Curve
    {
        public Arc(XYZ center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public override XYZ GetEndPoint(int index) => throw new InvalidOperationException("A full circle has no end points.");
        internal override GeometryObject Placed(Func<XYZ, XYZ> place, Reference reference) => new Arc(place(Center), Radius) { Reference = reference };
    }

    public class CurveLoop
    {
        readonly List<Curve> curves = new List<Curve>();

        public void Append(Curve curve)
        {
            if (curves.Count > 0 && curves[curves.Count - 1].GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) > 1e-6)
            {
                throw new ArgumentException("The curve does not start where the loop ends.");
            }
            curves.Add(curve);
        }
    }

    public class GeometryElement : IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects)
        {
            this.objects = objects.ToList();
        }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A family instance's geometry: its type's objects, as the type holds them or turned by the
    /// instance's rotation about Z and moved to its point; their references name the instance.
    /// </summary>
    public class GeometryInstance : GeometryObject
    {
        readonly FamilyInstance instance;

        internal GeometryInstance(FamilyInstance instance)
        {
            this.instance = instance;
        }

        public GeometryElement GetSymbolGeometry() => Placed(p => p);

        public GeometryElement GetInstanceGeometry()
        {
            LocationPoint location = (LocationPoint)instance.Location;
            return Placed(p => location.Point + p.Rotated(new XYZ(0, 0, 1), location.Rotation));
        }

        GeometryElement Placed(Func<XYZ, XYZ> place) => new GeometryElement(instance.Symbol.Geometry.Select(g => g.Placed(place, new Reference(instance))));
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
    }

    public class FaceArray : List<Face>
    {
        public int Size => Count;
    }

    public class Face
    {
    }

    /// <summary>
    /// FaceNormal and Origin are never set and stay null, unlike the faces Revit returns.
    /// </summary>
    public class PlanarFace : Face
    {
        public XYZ FaceNormal { get; }
        public XYZ Origin { get; }
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public enum ViewDetailLevel
    {
        Coarse,
        Medium,
        Fine,
    }

    public enum SetComparisonResult
    {
        Disjoint,
        Overlap,
    }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point)
        {
            XYZPoint = point;
        }

        public XYZ XYZPoint { get; }
    }

    public class IntersectionResultArray
    {
        internal List<IntersectionResult> Results { get; } = new List<IntersectionResult>();
        public bool IsEmpty => Results.Count == 0;
        public IntersectionResult this[int index] => Results[index];
    }

    /// <summary>Names an element, and for a ray hit the point where it was met.</summary>
    public class Reference
    {
        public Reference(Element element) : this(element, null)
        {
        }

        internal Reference(Element element, XYZ globalPoint)
        {
            ElementId = element.Id;
            GlobalPoint = globalPoint;
        }

        public ElementId ElementId { get; }
        public XYZ GlobalPoint { get; }
    }

    public class ReferenceArray : List<Reference>
    {
        public void Append(Reference reference) => Add(reference);
    }
}
