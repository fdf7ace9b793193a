/*
 * Wraps Revit's interactive picking for cable trays, reference planes and hangers, each pick
 * paired with one of the selection filters so only one category can be chosen, plus a helper that
 * turns picked references into elements. Cancelling a pick makes Revit throw; the single-curve,
 * plane and multi-curve pickers absorb this and return null, while the hanger pickers let it
 * propagate to the caller.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

namespace SelvaNix
{
    class ElemSelFilter
    {
        /// <summary>
        /// Eg. Reference -> Element : 使用doc.GetElement(Reference)
        /// 目的是为了Element.Type.Name construct 吊架主模型实例Name
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="selElements"></param>
        /// <returns></returns>
        public static IList<Element> ConvertToElements(Document doc, IList<Reference> selElements)
        {
            try
            {
                // Each reference is resolved with doc.GetElement in input order, so the result
                // lines up index for index with selElements.
                IList<Element> refElements = new List<Element>();
                foreach (Reference r in selElements)
                {
                    refElements.Add(doc.GetElement(r));
                }
                return refElements;
            }
            catch (Exception e)
            {
                TaskDialog.Show("GARRARIX", "ElementSelFilter.ConvertToElements\n" + e.Message);
                throw;
            }
        }//ConvertToElements

        /// <summary>
        /// 选择单条管线
        /// </summary>
        /// <param name="sel"></param>
        /// <returns></returns>
        public static Reference SelectSingleMEP(Autodesk.Revit.UI.Selection.Selection sel)
        {
            try
            {
                // PipeAndCableTraySF admits only elements in the cable-tray category.
                ISelectionFilter sf = new PipeAndCableTraySF();
                Reference r = sel.PickObject(ObjectType.Element, sf, "请选择水管或桥架");
                return r;
            }
            catch (Exception)
            {
                TaskDialog.Show("GARRARIX", "请选择管线！");
                return null;
            }
        }//SelectSingleMEP

        /// <summary>
        /// 选择单个平面
        /// </summary>
        /// <param name="sel"></param>
        /// <returns></returns>
        public static Reference SelectReferencePlane(Autodesk.Revit.UI.Selection.Selection sel)
        {
            try
            {
                ISelectionFilter sf = new ReferencePlaneSF();
                Reference r = sel.PickObject(ObjectType.Element, sf, "请选择参考平面！");
                return r;
            }
            catch (Exception)
            {
                // Silent null on cancel or failure; the caller decides whether to warn.
                return null;
            }
        }

        /// <summary>
        /// 选择多条管线
        /// </summary>
        /// <param name="sel"></param>
        /// <returns></returns>
        public static IList<Element> SelectPipeAndCableTrayElement(Autodesk.Revit.UI.Selection.Selection sel)
        {
            try
            {
                ISelectionFilter sf = new PipeAndCableTraySF();
                // Rectangle picking returns every element inside the drawn box that passes the
                // filter; the list can be empty if none do.
                IList<Element> listSelElements = sel.PickElementsByRectangle(sf, "请选择水管 风管 或桥架");
                return listSelElements;
            }
            catch (Exception)
            {
                return null;
            }
        }//SelectPipeAndCableTrayElement

        /// <summary>
        /// Picks one Generic Model element; cancellation or any other exception is rethrown rather
        /// than turned into null.
        /// </summary>
        public static Reference SelectSingleHanger(Autodesk.Revit.UI.Selection.Selection sel)
        {
            try
            {
                ISelectionFilter sf = new HangerSF();
                Reference r = sel.PickObject(ObjectType.Element, sf, "请选择吊架");
                return r;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public static IList<Reference> SelectHanger(Autodesk.Revit.UI.Selection.Selection sel)
        {
            try
            {
                ISelectionFilter sf = new HangerSF();
                // References come back in pick order, so callers sort them before dimensioning.
                IList<Reference> rList = sel.PickObjects(ObjectType.Element, sf, "请选择支吊架");
                return rList;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }//end of class ElemSelFilter
}
