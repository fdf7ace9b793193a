/*
 * A manual-transaction Revit command that places hangers on selected pipes or cable trays at
 * reference planes the user picks one after another. After an account check, it opens the link
 * found by FileOper.GetLinkFile and takes the pipe and tray selection once. It then loops, passing
 * each picked plane and that selection to the horizontal, vertical or tilted builder chosen
 * through MEPCurveAngle. Picking nothing ends the loop, and only then is the usage record written
 * and Succeeded returned.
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
    class SeveralHangersCreateQ : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // If the check fails, the command ends as Cancelled before anything is read from the
            // document.
            if (!Account.LoginOper.CheckRegistry())
            {
                return Result.Cancelled;
            }
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;
            // This takes the text after the last backslash, so "C:\P\Tower.rvt" gives "Tower.rvt".
            // An unsaved document has an empty PathName; LastIndexOf then gives -1 and the result
            // is empty.
            String projectName = doc.PathName.Substring(doc.PathName.LastIndexOf("\\") + 1);     
            Selection selection = uiDoc.Selection;
            Document linkDoc = null;         
            // Exceptions are swallowed here because GetLinkFile has already shown its dialogs; the
            // null linkDoc then ends the command as Failed.
            try
            {
                linkDoc = FileOper.GetLinkFile(uiApp, doc);
            }
            catch
            {
            }
            if (null == linkDoc)
            {
                return Result.Failed;
            }
            IList<Element> mepCurveList = ElemSelFilter.SelectPipeAndCableTrayElement(selection);
            if (null == mepCurveList)
            {
                TaskDialog.Show("GARRARIX", "请选择水管或桥架！");
                return Result.Failed;
            }
            Boolean flag = true;
            while (flag)
            {
                // A null pick is the normal way out: it shows a prompt, leaves the loop and still
                // leads to the record call and Succeeded.
                Reference reference = ElemSelFilter.SelectReferencePlane(selection);
                if (null == reference)
                {
                    TaskDialog.Show("GARRARIX", "请选择参考平面！");
                    flag = false;
                    break;
                }
                ReferencePlane rp = doc.GetElement(reference) as ReferencePlane;
                
                // Horizontal is tested first, then vertical, and anything else goes to the tilted
                // builder.
                if (MEPCurveAngle.IsHorizontalCurve(mepCurveList))
                {
                    //////水平管制作支吊架
                    Boolean sysFlag = HorizontalArrayHanger.CreateSingleHanger(doc, linkDoc, selection, mepCurveList, rp, "");
                    // A false result ends the command at once and skips the record call below;
                    // this method does nothing to undo hangers placed for earlier planes.
                    if (!sysFlag)
                    {
                        return Result.Failed;
                    }
                }
                else if (MEPCurveAngle.IsVerticalCurve(mepCurveList))
                {
                    //////竖直管制作支吊架
                    Boolean sysFlag = VerticalArrayHanger.CreateSingleHanger(doc, linkDoc, selection, mepCurveList, rp, "");
                    if (!sysFlag)
                    {
                        return Result.Failed;
                    }
                }
                else
                {
                    //////倾斜管制作支吊架
                    Boolean sysFlag = TiltedArrayHanger.CreateSingleHanger(doc, linkDoc, selection, mepCurveList, rp, "");
                    if (!sysFlag)
                    {
                        return Result.Failed;
                    }
                }
            }
            Account.mySql.CheckValue("支吊架（桥）",projectName, 0, 1, 0);
            return Result.Succeeded;           
        } 
    }
}
