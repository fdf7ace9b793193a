using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Xunit;

// The stand-in's dialogs go to standard output, which the tests capture: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelvaNix.Tests
{
    /// <summary>
    /// The model of shared/revit-standin.md: a document with a level, the hanger type, the two
    /// dimension types and a link to a second document holding a 3D view and a slab above the trays.
    /// </summary>
    class Model
    {
        public const double Mm = 1 / 304.8;
        public readonly Application Application = new Application();
        public readonly Document Doc;
        public readonly Document LinkDoc;
        public readonly Level Level;
        public readonly UIApplication UiApp;

        public Model(bool hangerType = true, bool slab = true, bool namedDimensionTypes = true)
        {
            Doc = new Document(Application, "/models/机电.rvt");
            Doc.ActiveView = new View(Doc, "1F 平面");
            Level = new Level(Doc, "1F");
            new DimensionType(Doc, "线性尺寸");
            if (namedDimensionTypes)
            {
                new DimensionType(Doc, "CT间距尺寸1");
                new DimensionType(Doc, "CT标注");
            }
            if (hangerType)
            {
                // The cross member along the family's X; the height markers at its ends, 10 and 20 mm up.
                new FamilySymbol(Doc, "CT桥架吊架", "电角钢4#", BuiltInCategory.OST_GenericModel,
                    new[] { "吊架宽度", "吊架高度一", "吊架高度二" },
                    new GeometryObject[] { Line.CreateBound(P(-400, 0, 0), P(400, 0, 0)), new Arc(P(-400, 0, 10), 1 * Mm), new Arc(P(400, 0, 20), 2 * Mm) });
            }
            LinkDoc = new Document(Application, "/models/建筑.rvt");
            new View3D(LinkDoc, "{3D}", false);
            if (slab)
            {
                new Floor(LinkDoc, P(-20000, -20000, 4000), P(20000, 20000, 4200));
            }
            new RevitLinkType(Doc, LinkDoc.PathName);
            new Instance(Doc, "建筑.rvt : 1", BuiltInCategory.OST_RvtLinks);
            UiApp = new UIApplication(Application) { ActiveUIDocument = new UIDocument(Doc) };
        }

        public Selection Selection => UiApp.ActiveUIDocument.Selection;

        public static XYZ P(double x, double y, double z) => new XYZ(x * Mm, y * Mm, z * Mm);

        /// <summary>A unit vector at angleDegrees in plan, rounded so that 90° gives exactly (0, 1).</summary>
        public static XYZ Along(double angleDegrees) =>
            new XYZ(Math.Round(Math.Cos(angleDegrees * Math.PI / 180), 12), Math.Round(Math.Sin(angleDegrees * Math.PI / 180), 12), 0);

        /// <summary>The plan vector a quarter turn left of along: across the run.</summary>
        public static XYZ Across(XYZ along) => new XYZ(-along.Y, along.X, 0);

        /// <summary>A tray width × 100 mm, 6 m long at 3 m, offset mm across the run from the origin.</summary>
        public CableTray Tray(XYZ along, double offset, double width = 200)
        {
            XYZ start = Across(along) * (offset * Mm) + P(0, 0, 3000);
            return new CableTray(Doc, Level, start, start + along * (6000 * Mm), width * Mm, 100 * Mm);
        }

        /// <summary>A plane at distance mm along the run, drawn across it, with the normal given.</summary>
        public ReferencePlane Plane(XYZ along, double distance, XYZ normal)
        {
            XYZ centre = along * (distance * Mm);
            return new ReferencePlane(Doc, centre - Across(along) * (1000 * Mm), centre + Across(along) * (2000 * Mm), normal);
        }

        public List<FamilyInstance> Hangers() => new FilteredElementCollector(Doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();

        /// <summary>
        /// What SeveralHangersCreateQ.Execute calls after the registration check, in its order, with
        /// the picks queued: the link, the trays, then one builder call per plane until Esc.
        /// </summary>
        public bool PlaceHangers(IEnumerable<Element> trays, params ReferencePlane[] planes)
        {
            Selection.Answers.Enqueue(trays.ToList());
            foreach (ReferencePlane plane in planes)
            {
                Selection.Answers.Enqueue(plane);
            }
            Document linkDoc = FileOper.GetLinkFile(UiApp, Doc);
            IList<Element> mepCurveList = ElemSelFilter.SelectPipeAndCableTrayElement(Selection);
            Reference reference;
            while (null != (reference = ElemSelFilter.SelectReferencePlane(Selection)))
            {
                ReferencePlane rp = Doc.GetElement(reference) as ReferencePlane;
                bool placed = MEPCurveAngle.IsHorizontalCurve(mepCurveList)
                    ? HorizontalArrayHanger.CreateSingleHanger(Doc, linkDoc, Selection, mepCurveList, rp, "")
                    : MEPCurveAngle.IsVerticalCurve(mepCurveList)
                        ? VerticalArrayHanger.CreateSingleHanger(Doc, linkDoc, Selection, mepCurveList, rp, "")
                        : TiltedArrayHanger.CreateSingleHanger(Doc, linkDoc, Selection, mepCurveList, rp, "");
                if (!placed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// What SeveralHangersDimensionQ.Execute calls after the registration check, in its order, with
        /// the hangers and the point queued as the user's picks.
        /// </summary>
        public void Dimension(IEnumerable<Element> hangers, XYZ picked)
        {
            Selection.Answers.Enqueue(hangers.ToList());
            Selection.Answers.Enqueue(picked);
            IList<Reference> hangerList = ElemSelFilter.SelectHanger(Selection);
            XYZ point = Selection.PickPoint("");
            string hangerAngle = HangerOper.GetMultipleHangerAngle(Doc, hangerList);
            if (hangerAngle == "Horizontal")
            {
                HorizontalArrayHanger.CreateDimension(Doc, hangerList, point);
            }
            else if (hangerAngle == "Vertical")
            {
                VerticalArrayHanger.CreateDimension(Doc, hangerList, point);
            }
            else
            {
                TiltedArrayHanger.CreateDimension(Doc, hangerList, point);
            }
        }

        public List<Dimension> Dimensions() => new FilteredElementCollector(Doc).OfClass(typeof(Dimension)).Cast<Dimension>().ToList();

        /// <summary>What action writes to standard output, where the stand-in's dialogs go.</summary>
        public static string Output(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
