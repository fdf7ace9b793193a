/*
 * Checks dimensioning through Model.Dimension for rows along X, along Y and at 30°. Three hangers
 * should give two dimensions, each joining neighbours in order along the run and lying on the line
 * through the picked point. Each direction expects its own dimension type name and lock state. A
 * tilted row still gets its dimension when the named dimension types are missing.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace SelvaNix.Tests
{
    public class HangerDimensionTests
    {
        [Theory]
        [InlineData(0, "CT间距尺寸1", false)]
        [InlineData(90, "CT间距尺寸1", false)]
        [InlineData(30, "CT标注", true)]
        public void ThreeHangersGetTwoDimensionsBetweenNeighboursOnTheLineThroughThePickedPoint(double angle, string dimensionType, bool lockCleared)
        {
            Model model = new Model();
            XYZ along = Model.Along(angle), across = Model.Across(along);
            Assert.True(model.PlaceHangers(new Element[] { model.Tray(along, 0), model.Tray(along, 500) },
                model.Plane(along, 1000, along), model.Plane(along, 2000, along), model.Plane(along, 3500, along)));
            List<FamilyInstance> hangers = model.Hangers();
            // This point is 2500 mm along the run, between the second and third planes, and 800 mm
            // to the right of it, since Across points left.
            XYZ picked = along * (2500 * Model.Mm) + across * (-800 * Model.Mm);

            // The hangers are passed in a different order from the collector's, yet the assertions
            // below expect pairs in collector order.
            model.Dimension(new Element[] { hangers[2], hangers[0], hangers[1] }, picked);

            List<Dimension> dimensions = model.Dimensions();
            Assert.Equal(2, dimensions.Count);
            for (int i = 0; i < 2; i++)
            {
                Dimension dimension = dimensions[i];
                Assert.Equal(new[] { hangers[i].Id, hangers[i + 1].Id }, dimension.References.Select(r => r.ElementId));
                for (int end = 0; end < 2; end++)
                {
                    XYZ p = dimension.Curve.GetEndPoint(end);
                    XYZ hanger = ((LocationPoint)hangers[i + end].Location).Point;
                    // In plan: level with its hanger along the run, and on the line through the picked point.
                    Assert.Equal(0, new XYZ(p.X - hanger.X, p.Y - hanger.Y, 0).DotProduct(along), 0.01);
                    Assert.Equal(0, new XYZ(p.X - picked.X, p.Y - picked.Y, 0).DotProduct(across), 0.01);
                }
                Assert.Equal(dimensionType, dimension.DimensionType.Name);
                Parameter lockValue = dimension.get_Parameter(BuiltInParameter.DIM_LOCK_VALUE);
                // Only the 30° row expects DIM_LOCK_VALUE to be set to zero. The 0° and 90° rows
                // expect it unset or nonzero.
                Assert.Equal(lockCleared, lockValue.HasValue && lockValue.AsDouble() == 0);
            }
        }

        [Fact]
        public void ATiltedRowIsDimensionedWithoutItsNamedDimensionType()
        {
            Model model = new Model(namedDimensionTypes: false);
            XYZ along = Model.Along(30);
            Assert.True(model.PlaceHangers(new Element[] { model.Tray(along, 0), model.Tray(along, 500) },
                model.Plane(along, 1000, along), model.Plane(along, 2000, along)));

            model.Dimension(model.Hangers(), along * (1500 * Model.Mm));

            Assert.Single(model.Dimensions());
        }
    }
}
