/*
 * Drives hanger placement through Model.PlaceHangers for runs at several plan angles and checks
 * each hanger's point, turn, width and two height values, including how trays picked out of order
 * are sorted across the run. Failing runs are captured with Model.Output so their dialog text can
 * be matched, and the hanger count shows what a failure left behind. RotateHanger is also called
 * directly on a bare instance. The link lookup is checked on a document with two link types and
 * one link instance.
 */
using System;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace SelvaNix.Tests
{
    public class HangerPlacementTests
    {
        const double Mm = Model.Mm;

        /// <summary>
        /// Converts the location's rotation from radians to degrees, so the expected turns read as
        /// 0, 60, 90 or 120.
        /// </summary>
        static double Rotation(FamilyInstance hanger) => ((LocationPoint)hanger.Location).Rotation * 180 / Math.PI;
        /// <summary>
        /// Divides the size value by Mm, so a stored 800 * Mm reads as 800.
        /// </summary>
        static double Value(FamilyInstance hanger, string name) => ElemParameter.GetSizeValue(hanger, name) / Mm;

        /// <summary>Two trays at angle and a plane whose normal is at normalAngle: a run that must fail; its output.</summary>
        static string PlaceFailing(Model model, double angle, double normalAngle)
        {
            XYZ along = Model.Along(angle);
            bool placed = true;
            // Output redirects standard output only while the run lasts, so the dialog text shown
            // on failure comes back for matching.
            string output = Model.Output(() => placed = model.PlaceHangers(
                new Element[] { model.Tray(along, 0), model.Tray(along, 500) }, model.Plane(along, 2000, Model.Along(normalAngle))));
            Assert.False(placed);
            return output;
        }

        [Theory]
        [InlineData(0, 2000, 250, 90)]           // along X: the worked example of the issue
        [InlineData(90, -250, 2000, 0)]          // along Y: no turn
        [InlineData(30, 1607.0508, 1216.5064, 120)]
        public void EachDirectionGetsOneHangerAtTheTraysCentreAndBottomTurnedAcross(double angle, double x, double y, double turn)
        {
            Model model = new Model();
            XYZ along = Model.Along(angle);

            bool placed = model.PlaceHangers(new Element[] { model.Tray(along, 0), model.Tray(along, 500) }, model.Plane(along, 2000, along));

            Assert.True(placed);
            FamilyInstance hanger = Assert.Single(model.Hangers());
            XYZ point = ((LocationPoint)hanger.Location).Point;
            // At 30°, 2000 mm along gives (1732.05, 1000), and 250 mm across (midway between the
            // trays at 0 and 500) adds (-125, 216.51), giving (1607.05, 1216.51). The height 2950
            // is the tray's 3000 mm less half its 100 mm height.
            Assert.True(point.DistanceTo(Model.P(x, y, 2950)) < 0.001 * Mm, "placed at " + point.X / Mm + ", " + point.Y / Mm + ", " + point.Z / Mm);
            // Every expected turn, here and in the branch test below, equals (angle + 90) mod 180.
            // For example, 90° gives 180 mod 180 = 0.
            Assert.Equal(turn, Rotation(hanger), 6);
            // 500 mm between the tray centres plus 150 mm beyond each gives 800.
            Assert.Equal(800, Value(hanger, "吊架宽度"), 6);
            // The slab's underside is at 4000 mm; the markers stand 10 and 20 mm above the bottom at 2950 mm.
            Assert.Equal(1040, Value(hanger, "吊架高度一"), 6);
            Assert.Equal(1030, Value(hanger, "吊架高度二"), 6);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(90)]
        [InlineData(30)]
        public void TraysPickedOutOfOrderAreSortedAcrossTheRun(double angle)
        {
            Model model = new Model();
            XYZ along = Model.Along(angle);
            // The trays are picked at 500, 1000 and 0 mm across. The outer ones are 0 and 1000, so
            // the hanger should sit at 500 mm and span 1000 + 300 = 1300 mm.
            Element[] picked = { model.Tray(along, 500), model.Tray(along, 1000), model.Tray(along, 0) };

            Assert.True(model.PlaceHangers(picked, model.Plane(along, 2000, along)));

            FamilyInstance hanger = Assert.Single(model.Hangers());
            XYZ expected = along * (2000 * Mm) + Model.Across(along) * (500 * Mm) + Model.P(0, 0, 2950);
            Assert.True(((LocationPoint)hanger.Location).Point.DistanceTo(expected) < 0.001 * Mm);
            Assert.Equal(1300, Value(hanger, "吊架宽度"), 6);
        }

        [Fact]
        public void ATiltedHangerIsCentredBetweenTheOuterEdgesOfTraysOfDifferentWidths()
        {
            Model model = new Model();
            XYZ along = Model.Along(30);

            // The edges stand at -100 - 50 and 500 + 200 + 50 mm across the run.
            Assert.True(model.PlaceHangers(new Element[] { model.Tray(along, 0), model.Tray(along, 500, 400) }, model.Plane(along, 2000, along)));

            FamilyInstance hanger = Assert.Single(model.Hangers());
            // The outer edges at -150 and 750 mm give a midpoint of 300 mm and a span of 900 mm,
            // already a multiple of 50.
            XYZ expected = along * (2000 * Mm) + Model.Across(along) * (300 * Mm) + Model.P(0, 0, 2950);
            Assert.True(((LocationPoint)hanger.Location).Point.DistanceTo(expected) < 0.001 * Mm);
            Assert.Equal(900, Value(hanger, "吊架宽度"), 6);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(90)]
        [InlineData(30)]
        public void TheWidthIsRoundedToTheNearest50Mm(double angle)
        {
            Model model = new Model();
            XYZ along = Model.Along(angle);

            // 540 mm between centres and 150 mm beyond each give 840 mm.
            Assert.True(model.PlaceHangers(new Element[] { model.Tray(along, 0), model.Tray(along, 540) }, model.Plane(along, 2000, along)));

            Assert.Equal(850, Value(Assert.Single(model.Hangers()), "吊架宽度"), 6);
        }

        // Runs at 0°, 30° and 90° take the other branches in the test above.
        [Theory]
        [InlineData(180, 90)]
        [InlineData(150, 60)]
        [InlineData(210, 120)]
        [InlineData(330, 60)]
        public void RotateHangerTurnsTheHangerAcrossTheRunInEachBranch(double angle, double turn)
        {
            Model model = new Model();
            XYZ along = Model.Along(angle);
            MEPCurve tray = model.Tray(along, 0);
            // The instance is created directly rather than placed, so only RotateHanger acts on
            // it. The point must come back unchanged after the turn.
            FamilySymbol symbol = (FamilySymbol)ElemParameter.FindFamilySymbol(model.Doc, "电角钢4#");
            XYZ point = Model.P(1000, 1000, 2950);
            FamilyInstance hanger = HangerOper.CreateHanger(model.Doc, point, symbol, model.Level);

            HangerOper.RotateHanger(model.Doc, hanger, tray, point);

            Assert.Equal(turn, Rotation(hanger), 6);
            Assert.True(((LocationPoint)hanger.Location).Point.IsAlmostEqualTo(point));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(90)]
        [InlineData(30)]
        public void APlaneThatDoesNotCrossTheTraysSquarelyPlacesNoHanger(double angle)
        {
            Model model = new Model();

            // The plane's normal is 45° off the run, so the run must fail with this message and
            // create no hanger.
            Assert.Contains("请选择与管线垂直的平面！", PlaceFailing(model, angle, angle + 45));
            Assert.Empty(model.Hangers());
        }

        [Fact]
        public void WithoutTheHangerTypeLoadedNoHangerIsPlaced()
        {
            Model model = new Model(hangerType: false);

            // With the family symbol absent, the run fails and no hanger exists afterwards.
            Assert.Contains("请载入指定吊架族！", PlaceFailing(model, 0, 0));
            Assert.Empty(model.Hangers());
        }

        [Fact]
        public void WithNoSlabAboveTheHeightsAreNotSet()
        {
            Model model = new Model(slab: false);

            Assert.Contains("管线上方没有楼板！", PlaceFailing(model, 0, 0));
            // This failure comes after creation: one hanger remains, and its first height
            // parameter holds no value.
            Assert.False(Assert.Single(model.Hangers()).Parameters.Single(p => p.Definition.Name == "吊架高度一").HasValue);
        }

        [Fact]
        public void TheLinkIsFoundByTheLinkInstancesName()
        {
            Application application = new Application();
            Document doc = new Document(application, "/models/机电.rvt");
            Document structure = new Document(application, "/models/结构.rvt");
            Document architecture = new Document(application, "/models/建筑.rvt");
            new RevitLinkType(doc, structure.PathName);
            new RevitLinkType(doc, architecture.PathName);
            // There is only one link instance, named after the architecture file, although the
            // structure link type is added first. The lookup must therefore return the document
            // that matches the instance name.
            new Instance(doc, "建筑.rvt : 1", BuiltInCategory.OST_RvtLinks);

            Assert.Same(architecture, FileOper.GetLinkFile(new UIApplication(application), doc));
        }
    }
}
