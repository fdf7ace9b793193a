// Stand-in for Revit's API (Autodesk.Revit.DB elements and parameters), not Revit itself: written
// from the calls of SelvaNix, it keeps the model that a run reads back and draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double s) => new XYZ(a.X * s, a.Y * s, a.Z * s);
        public double DotProduct(XYZ v) => X * v.X + Y * v.Y + Z * v.Z;
        public XYZ CrossProduct(XYZ v) => new XYZ(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => this * (1 / GetLength());
        public XYZ Negate() => this * -1;
        public double DistanceTo(XYZ p) => (this - p).GetLength();
        public bool IsAlmostEqualTo(XYZ p) => DistanceTo(p) < 1e-9;
        public double AngleTo(XYZ v) => Math.Acos(Math.Clamp(DotProduct(v) / (GetLength() * v.GetLength()), -1, 1));

        /// <summary>This vector turned by angle about an axis through the origin (right-hand rule).</summary>
        internal XYZ Rotated(XYZ axis, double angle)
        {
            XYZ k = axis.Normalize();
            return this * Math.Cos(angle) + k.CrossProduct(this) * Math.Sin(angle) + k * (k.DotProduct(this) * (1 - Math.Cos(angle)));
        }
    }

    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }
        public bool Equals(ElementId other) => other != null && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
    }

    public enum BuiltInCategory
    {
        OST_GenericModel = -2000151,
        OST_CLines = -2000530,
        OST_CableTray = -2008130,
        OST_GenericModelTags = -1000001,
        OST_RvtLinks = -1000002,
        OST_DuctCurves = -1000003,
        OST_PipeCurves = -1000004,
        OST_Ramps = -1000005,
    }

    public enum BuiltInParameter
    {
        RBS_CABLETRAY_WIDTH_PARAM,
        RBS_CABLETRAY_HEIGHT_PARAM,
        RBS_CABLETRAY_BOTTOM_ELEVATION,
        RBS_CURVE_HEIGHT_PARAM,
        RBS_CURVE_WIDTH_PARAM,
        RBS_PIPE_DIAMETER_PARAM,
        RBS_PIPE_OUTER_DIAMETER,
        DIM_LOCK_VALUE,
    }

    public class Category
    {
        internal Category(BuiltInCategory category)
        {
            Id = new ElementId((int)category);
        }

        public ElementId Id { get; }
    }

    public class Definition
    {
        internal Definition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Parameter
    {
        readonly Element owner;
        double? value;

        internal Parameter(Element owner, string name, BuiltInParameter? id, double? value)
        {
            this.owner = owner;
            this.value = value;
            Definition = new Definition(name);
            Id = id;
        }

        internal BuiltInParameter? Id { get; }
        public Definition Definition { get; }
        public bool HasValue => value.HasValue;
        public double AsDouble() => value ?? 0;

        /// <summary>
        /// No read-only or storage-type check is made and no success flag is returned, unlike
        /// Revit's Set.
        /// </summary>
        public void Set(double value)
        {
            owner.Document.CheckModifiable();
            this.value = value;
        }

        /// <summary>
        /// The integer is stored as a double on any parameter, while Revit sets an integer only on
        /// an integer parameter.
        /// </summary>
        public void Set(int value) => Set((double)value);

        internal Parameter CopyFor(Element element) => new Parameter(element, Definition.Name, Id, value);
    }

    /// <summary>
    /// An element of a document; its constructor adds it to the document, as a model that a test
    /// or the example builds, so no transaction is needed for that.
    /// </summary>
    public class Element
    {
        List<Parameter> parameters = new List<Parameter>();

        public Element(Document document, string name, BuiltInCategory? category = null)
        {
            Document = document;
            Name = name;
            Category = category.HasValue ? new Category(category.Value) : null;
            Id = document.Add(this);
        }

        public Document Document { get; }
        public ElementId Id { get; private set; }
        public string Name { get; private set; }
        public Category Category { get; }
        public Location Location { get; protected set; }
        public ElementId LevelId { get; protected set; }
        public IEnumerable<Parameter> Parameters => parameters;
        public Parameter get_Parameter(BuiltInParameter id) => parameters.FirstOrDefault(p => p.Id == id);
        /// <summary>
        /// Only family instances have geometry here, so any other element, a floor or cable tray
        /// included, gives null, where Revit gives its solids.
        /// </summary>
        public virtual GeometryElement get_Geometry(Options options) => null;
        public bool IsExternalFileReference() => GetExternalFileReference() != null;
        public virtual ExternalFileReference GetExternalFileReference() => null;

        protected void AddParameter(string name, double? value, BuiltInParameter? id = null)
        {
            parameters.Add(new Parameter(this, name, id, value));
        }

        /// <summary>How far along direction a ray from origin first meets this element, or null.</summary>
        internal virtual double? HitDistance(XYZ origin, XYZ direction) => null;

        internal Element CopyAs(string name)
        {
            Element copy = (Element)MemberwiseClone();
            copy.Name = name;
            copy.parameters = parameters.Select(p => p.CopyFor(copy)).ToList();
            copy.Id = Document.Add(copy);
            return copy;
        }
    }

    public class ElementType : Element
    {
        public ElementType(Document document, string name, BuiltInCategory? category = null) : base(document, name, category)
        {
        }

        public ElementType Duplicate(string name)
        {
            Document.CheckModifiable();
            if (new FilteredElementCollector(Document).OfClass(GetType()).Any(e => e.Name == name))
            {
                throw new ArgumentException("The name " + name + " is already in use.");
            }
            return (ElementType)CopyAs(name);
        }
    }

    /// <summary>
    /// A loaded family type: its instances get the instance parameters named here, unset, and the
    /// geometry held here, placed where each instance stands.
    /// </summary>
    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document, string familyName, string name, BuiltInCategory category,
            IList<string> instanceParameters, IList<GeometryObject> geometry) : base(document, name, category)
        {
            FamilyName = familyName;
            InstanceParameters = instanceParameters;
            Geometry = geometry;
        }

        public string FamilyName { get; }
        public bool IsActive { get; private set; }
        internal IList<string> InstanceParameters { get; }
        internal IList<GeometryObject> Geometry { get; }

        public void Activate()
        {
            Document.CheckModifiable();
            IsActive = true;
        }
    }

    public class Instance : Element
    {
        public Instance(Document document, string name, BuiltInCategory category) : base(document, name, category)
        {
        }
    }

    public class FamilyInstance : Instance
    {
        internal FamilyInstance(Document document, XYZ point, FamilySymbol symbol, Level level)
            : base(document, symbol.Name, (BuiltInCategory)symbol.Category.Id.IntegerValue)
        {
            Symbol = symbol;
            Location = new LocationPoint(point);
            LevelId = level.Id;
            // Each instance parameter starts with no value and reads as 0, where Revit gives the
            // family's default.
            foreach (string name in symbol.InstanceParameters)
            {
                AddParameter(name, null);
            }
        }

        public FamilySymbol Symbol { get; }

        /// <summary>
        /// Options are ignored: references are always filled in and the detail level has no effect,
        /// while Revit fills references only when ComputeReferences is true.
        /// </summary>
        public override GeometryElement get_Geometry(Options options) => new GeometryElement(new GeometryObject[] { new GeometryInstance(this) });
    }

    public class MEPCurve : Element
    {
        protected MEPCurve(Document document, string name, BuiltInCategory category) : base(document, name, category)
        {
        }
    }

    public class ReferencePlane : Element
    {
        public ReferencePlane(Document document, XYZ bubbleEnd, XYZ freeEnd, XYZ normal)
            : base(document, "Reference Plane", BuiltInCategory.OST_CLines)
        {
            BubbleEnd = bubbleEnd;
            FreeEnd = freeEnd;
            Normal = normal.Normalize();
        }

        public XYZ BubbleEnd { get; }
        public XYZ FreeEnd { get; }
        public XYZ Normal { get; }
        public Plane GetPlane() => new Plane(BubbleEnd);
    }

    public class Plane
    {
        internal Plane(XYZ origin)
        {
            Origin = origin;
        }

        public XYZ Origin { get; }
    }

    public class Level : Element
    {
        public Level(Document document, string name) : base(document, name)
        {
        }
    }

    public class View : Element
    {
        public View(Document document, string name) : base(document, name)
        {
        }
    }

    public class View3D : View
    {
        public View3D(Document document, string name, bool isTemplate) : base(document, name)
        {
            IsTemplate = isTemplate;
        }

        public bool IsTemplate { get; }
    }

    public class DimensionType : ElementType
    {
        public DimensionType(Document document, string name) : base(document, name)
        {
        }
    }

    /// <summary>A dimension: the line it is drawn on and the references it measures between.</summary>
    public class Dimension : Element
    {
        DimensionType dimensionType;

        internal Dimension(Document document, Line curve, ReferenceArray references) : base(document, "Dimension")
        {
            Curve = curve;
            References = references;
            AddParameter("Lock", null, BuiltInParameter.DIM_LOCK_VALUE);
        }

        public Curve Curve { get; }
        public ReferenceArray References { get; }

        public DimensionType DimensionType
        {
            get { return dimensionType; }
            set
            {
                Document.CheckModifiable();
                dimensionType = value ?? throw new ArgumentNullException(nameof(value));
            }
        }
    }

    /// <summary>A slab: the box between its low and high corners (a plan rectangle, bottom to top).</summary>
    public class Floor : Element
    {
        readonly XYZ low;
        readonly XYZ high;

        public Floor(Document document, XYZ low, XYZ high) : base(document, "Floor")
        {
            this.low = low;
            this.high = high;
        }

        internal override double? HitDistance(XYZ origin, XYZ direction)
        {
            double[] o = { origin.X, origin.Y, origin.Z }, d = { direction.X, direction.Y, direction.Z };
            double[] lo = { low.X, low.Y, low.Z }, hi = { high.X, high.Y, high.Z };
            double enter = double.NegativeInfinity, leave = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return null;
                    }
                    continue;
                }
                double t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                leave = Math.Min(leave, Math.Max(t1, t2));
            }
            if (leave < Math.Max(enter, 0))
            {
                return null;
            }
            return enter >= 0 ? enter : leave;
        }
    }

    /// <summary>A link's type: the external file reference to the linked model's path.</summary>
    public class RevitLinkType : ElementType
    {
        readonly ExternalFileReference reference;

        public RevitLinkType(Document document, string path) : base(document, Path.GetFileName(path), BuiltInCategory.OST_RvtLinks)
        {
            reference = new ExternalFileReference(path);
        }

        public override ExternalFileReference GetExternalFileReference() => reference;
    }

    public class Location
    {
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; internal set; }
        public double Rotation { get; internal set; }
    }

    public class LocationCurve : Location
    {
        internal LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; }
    }

    public class ElementSet
    {
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    /// <summary>A straight cable tray: its centre line, width and height.</summary>
    public class CableTray : MEPCurve
    {
        public CableTray(Document document, Level level, XYZ start, XYZ end, double width, double height)
            : base(document, "Cable Tray", BuiltInCategory.OST_CableTray)
        {
            Location = new LocationCurve(Line.CreateBound(start, end));
            LevelId = level.Id;
            AddParameter("Width", width, BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
            AddParameter("Height", height, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);
            // The bottom elevation is worked out once from the start point and the height, so
            // setting Height or Width later leaves it unchanged, while Revit keeps it in step with
            // the tray.
            AddParameter("Bottom Elevation", start.Z - height / 2, BuiltInParameter.RBS_CABLETRAY_BOTTOM_ELEVATION);
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Stairs : Element
    {
        public Stairs(Document document) : base(document, "Stairs")
        {
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural,
    }
}
