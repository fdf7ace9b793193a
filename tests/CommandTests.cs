/*
 * Runs each command class through Execute with two trays and a plane already queued as picks, and
 * expects Cancelled, an unchanged element count and every queued answer still waiting.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace SelvaNix.Tests
{
    public class CommandTests
    {
        [Theory]
        [InlineData(typeof(SeveralHangersCreateQ))]
        [InlineData(typeof(SeveralHangersDimensionQ))]
        public void CommandsEndCancelledUnderTheRegistrationCheckAndTouchNothing(Type commandType)
        {
            Model model = new Model();
            XYZ along = Model.Along(0);
            model.Selection.Answers.Enqueue(new Element[] { model.Tray(along, 0), model.Tray(along, 500) });
            model.Selection.Answers.Enqueue(model.Plane(along, 2000, XYZ.BasisX));
            int elements = new FilteredElementCollector(model.Doc).Count();
            IExternalCommand command = (IExternalCommand)Activator.CreateInstance(commandType);
            string message = string.Empty;

            Result result = command.Execute(new ExternalCommandData(model.UiApp), ref message, new ElementSet());

            Assert.Equal(Result.Cancelled, result);
            Assert.Equal(elements, new FilteredElementCollector(model.Doc).Count());
            // Any pick would dequeue an answer, so a count of two shows the command stopped before
            // asking for one.
            Assert.Equal(2, model.Selection.Answers.Count);
        }
    }
}
