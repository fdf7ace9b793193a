/*
 * Dimensions a row of hangers. The registration check runs first, then the user picks the hangers
 * and a point. The hangers' common turn comes back as a string, and that string chooses the
 * horizontal, vertical or tilted builder, which gets the document, the picked references and the
 * point. In manual transaction mode this command opens no transaction itself, so any model change
 * has to happen inside a transaction that the builder opens.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace SelvaNix
{
    [Transaction(TransactionMode.Manual)]
    class SeveralHangersDimensionQ : IExternalCommand
    {
        /// <summary>
        /// Dimensions a row of picked hangers at a picked point, with the builder that matches the
        /// hangers' turn. Runs the registration check first, as SeveralHangersCreateQ does.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!Account.LoginOper.CheckRegistry())
            {
                return Result.Cancelled;
            }
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            Selection selection = uiDoc.Selection;
            IList<Reference> hangerList = ElemSelFilter.SelectHanger(selection);
            XYZ point = selection.PickPoint("请选择标注位置");
            // Any result other than exactly "Horizontal" or "Vertical", null included, falls to
            // the tilted builder.
            String angle = HangerOper.GetMultipleHangerAngle(doc, hangerList);
            if (angle == "Horizontal")
            {
                HorizontalArrayHanger.CreateDimension(doc, hangerList, point);
            }
            else if (angle == "Vertical")
            {
                VerticalArrayHanger.CreateDimension(doc, hangerList, point);
            }
            else
            {
                TiltedArrayHanger.CreateDimension(doc, hangerList, point);
            }
            return Result.Succeeded;
        }
    }
}
