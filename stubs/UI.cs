// Stand-in for Revit's UI API (Autodesk.Revit.UI, .UI.Selection, .Attributes, .Exceptions), not
// Revit itself: written from the calls of SelvaNix. Dialogs go to standard output, and the user's
// picks are answers queued in advance.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public static class TaskDialog
    {
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
        }
    }

    public class UIApplication
    {
        public UIApplication(Application application)
        {
            Application = application;
        }

        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Element,
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// Answers the picks from Answers, in order: an Element for PickObject, a list of elements for
    /// PickObjects and PickElementsByRectangle, an XYZ for PickPoint. As in Revit, an element that
    /// the filter refuses cannot be picked, and a pick with no answer left is cancelled (Esc).
    /// </summary>
    public class Selection
    {
        public Queue<object> Answers { get; } = new Queue<object>();

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                Element element = (Element)Next();
                if (selectionFilter.AllowElement(element))
                {
                    return new Reference(element);
                }
            }
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) =>
            PickElementsByRectangle(selectionFilter, statusPrompt).Select(e => new Reference(e)).ToList();

        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt) =>
            ((IEnumerable<Element>)Next()).Where(selectionFilter.AllowElement).ToList();

        public XYZ PickPoint(string statusPrompt) => (XYZ)Next();

        object Next()
        {
            if (Answers.Count == 0)
            {
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user cancelled the pick.");
            }
            return Answers.Dequeue();
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}
