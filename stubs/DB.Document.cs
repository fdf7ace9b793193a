// Stand-in for Revit's API (documents, transactions, collectors, ray casts, links), not Revit
// itself: written from the calls of SelvaNix; it keeps documents in memory and saves nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    /// <summary>A model in memory, made under a path that its application can open it by.</summary>
    public class Document
    {
        readonly List<Element> elements = new List<Element>();

        public Document(ApplicationServices.Application application, string pathName)
        {
            Application = application;
            PathName = pathName;
            Create = new Creation.Document(this);
            application.Documents.Add(this);
        }

        public string PathName { get; }
        public View ActiveView { get; set; }
        public Creation.Document Create { get; }
        public ApplicationServices.Application Application { get; }
        internal bool InTransaction { get; set; }
        internal IEnumerable<Element> Elements => elements;

        public Element GetElement(ElementId id) => elements.FirstOrDefault(e => e.Id.Equals(id));
        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        /// <summary>Nothing to bring up to date: the stand-in works out geometry when it is read.</summary>
        public void Regenerate()
        {
        }

        internal ElementId Add(Element element)
        {
            elements.Add(element);
            return new ElementId(elements.Count);
        }

        internal void CheckModifiable()
        {
            if (!InTransaction)
            {
                throw new InvalidOperationException("Attempt to modify the model outside of a transaction.");
            }
        }
    }

    public class Transaction : IDisposable
    {
        readonly Document document;
        bool started;

        public Transaction(Document document) : this(document, null)
        {
        }

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public void Start()
        {
            if (document.InTransaction)
            {
                throw new InvalidOperationException("Another transaction is already open in this document.");
            }
            document.InTransaction = started = true;
        }

        /// <summary>
        /// The name is ignored and Start works without one, while Revit refuses to start a
        /// transaction that has no name.
        /// </summary>
        public void Start(string name) => Start();

        public void Commit()
        {
            if (!started)
            {
                throw new InvalidOperationException("The transaction has not been started.");
            }
            document.InTransaction = started = false;
        }

        /// <summary>
        /// Rolls back a transaction left open, as Revit does; the stand-in keeps no undo record, so it
        /// only closes it.
        /// </summary>
        public void Dispose()
        {
            if (started)
            {
                document.InTransaction = started = false;
            }
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        readonly Document document;
        readonly List<ElementFilter> filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document)
        {
            this.document = document;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            filters.Add(new ElementClassFilter(type));
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            filters.Add(new ElementCategoryFilter(category));
            return this;
        }

        public IEnumerator<Element> GetEnumerator() => document.Elements.Where(e => filters.All(f => f.Passes(e))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        readonly Type type;

        public ElementClassFilter(Type type)
        {
            this.type = type;
        }

        internal override bool Passes(Element element) => type.IsInstanceOfType(element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        readonly BuiltInCategory category;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            this.category = category;
        }

        internal override bool Passes(Element element) => element.Category != null && element.Category.Id.IntegerValue == (int)category;
    }

    public enum FindReferenceTarget
    {
        Face,
    }

    public class ReferenceWithContext
    {
        readonly Reference reference;

        internal ReferenceWithContext(Reference reference, double proximity)
        {
            this.reference = reference;
            Proximity = proximity;
        }

        public double Proximity { get; }
        public Reference GetReference() => reference;
    }

    /// <summary>Casts rays through the elements of the view's document that pass the filter.</summary>
    public class ReferenceIntersector
    {
        readonly ElementFilter filter;
        readonly View3D view;

        /// <summary>
        /// targetType is ignored and a template view is accepted, while Revit rejects a template
        /// view here.
        /// </summary>
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d)
        {
            this.filter = filter;
            view = view3d;
        }

        /// <summary>The first face that the ray from origin along direction meets, or null.</summary>
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction)
        {
            ReferenceWithContext nearest = null;
            foreach (Element element in view.Document.Elements.Where(filter.Passes))
            {
                double? t = element.HitDistance(origin, direction);
                double proximity = t.GetValueOrDefault() * direction.GetLength();
                if (t.HasValue && (nearest == null || proximity < nearest.Proximity))
                {
                    // The reference names only the element and the hit point, not a face as
                    // Revit's face references do.
                    nearest = new ReferenceWithContext(new Reference(element, origin + direction * t.Value), proximity);
                }
            }
            return nearest;
        }
    }

    public static class ElementTransformUtils
    {
        /// <summary>Turns a point-located element about the axis; its rotation grows by angle.</summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            document.CheckModifiable();
            // Only point-located elements can turn here, and any other location fails this cast,
            // while Revit also rotates elements located by a curve.
            LocationPoint location = (LocationPoint)document.GetElement(elementId).Location;
            location.Point = axis.Origin + (location.Point - axis.Origin).Rotated(axis.Direction, angle);
            location.Rotation += angle;
        }
    }

    public enum ExternalFileReferenceType
    {
        RevitLink,
    }

    public class ExternalFileReference
    {
        readonly ModelPath path;

        internal ExternalFileReference(string path)
        {
            this.path = new ModelPath(path);
        }

        public ExternalFileReferenceType ExternalFileReferenceType => ExternalFileReferenceType.RevitLink;
        public ModelPath GetAbsolutePath() => path;
    }

    public class ModelPath
    {
        internal ModelPath(string path)
        {
            Path = path;
        }

        internal string Path { get; }
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.Path;
    }

    public static class ExternalFileUtils
    {
        public static ICollection<ElementId> GetAllExternalFileReferences(Document document) =>
            document.Elements.Where(e => e.IsExternalFileReference()).Select(e => e.Id).ToList();
    }
}

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        readonly DB.Document document;

        internal Document(DB.Document document)
        {
            this.document = document;
        }

        /// <summary>Places an instance of an active symbol with rotation 0.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            document.CheckModifiable();
            if (!symbol.IsActive)
            {
                throw new InvalidOperationException("The symbol is not active.");
            }
            return new FamilyInstance(document, location, symbol, level);
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references)
        {
            // The view is ignored and neither the line nor the references are checked, so a
            // dimension is made even where Revit would refuse one.
            document.CheckModifiable();
            return new Dimension(document, line, references);
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal List<Document> Documents { get; } = new List<Document>();

        /// <summary>The document made under path; any other path is a missing file.</summary>
        public Document OpenDocumentFile(string filePath) =>
            Documents.FirstOrDefault(d => d.PathName == filePath) ?? throw new FileNotFoundException("No model at " + filePath, filePath);
    }
}
