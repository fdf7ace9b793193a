/*
 * Looks up Revit family types and instance parameters by exact name: a hanger type name is built
 * from a prefix plus a fixed suffix and resolved against the Generic Model family types loaded in
 * the document, with a dialog and a null result when none match.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvaNix
{
    class ElemParameter
    {
        /// <summary>
        /// Returns the first parameter whose definition name equals strName, read with AsDouble, so
        /// lengths come back in Revit internal feet; if nothing matches, 0 is returned and looks
        /// the same as a real zero.
        /// </summary>
        public static double GetSizeValue(FamilyInstance familyInstance, string strName)
        {
            double dbValue = 0;
            foreach (Parameter p in familyInstance.Parameters)
            {
                if (p.Definition.Name == strName)
                {
                    dbValue = p.AsDouble();
                    break;
                }
            }
            return dbValue;
        }

        /// <summary>
        /// 根据supportWidth找吊架FamilySymbol
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="hangerWidth"></param>
        /// <param name="isOnlyCableTray"></param>
        /// <param name="_hangerType"></param>
        public static FamilySymbol FindHangerFamilySymbol(Document doc, double hangerWidth, bool isOnlyCableTray,string _hangerType)
        {
            // Width arrives in feet; 304.8 converts it to millimetres, rounded to a whole
            // millimetre, e.g. 0.82 ft gives 249.9 mm and then 250.
            double dbHangerWidth = Math.Round(hangerWidth * 304.8, 0);      // 转化为mm,系数304.8
            FamilySymbol familySymbol = null;
            string hangerName = null;
            try
            {
                if (dbHangerWidth <= 2000)
                {
                    hangerName = _hangerType + "电角钢4#";
                }
                else if (dbHangerWidth > 2000)
                {
                    hangerName = _hangerType + "电角钢4#";
                }
                // A null result means no matching type is loaded; FindFamilySymbol has already
                // shown the dialog, so callers only need to stop.
                familySymbol = FindFamilySymbol(doc, hangerName) as FamilySymbol;
                return familySymbol;
            }
            catch (Exception e)
            {
                TaskDialog.Show("GARRARIX", "FindHangerFamilySymbol\n" + e.Message);
                throw;
            }
        }


        /// <summary>
        /// 根据名称查找FamilySymbol
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familySymbolName"></param>
        /// <returns></returns>
        public static Element FindFamilySymbol(Document doc, string familySymbolName)
        {
            Element familySymbol = null;
            FilteredElementCollector collector
                    = new FilteredElementCollector(doc);

            // Only family types in the Generic Model category are searched, the same category
            // HangerSF accepts when hangers are picked.
            collector.OfClass(typeof(FamilySymbol))
                     .OfCategory(BuiltInCategory.OST_GenericModel);

            try
            {
                IEnumerable<Element> ie = from e in collector
                                          where e.Name.Equals(familySymbolName)
                                          select e;
                // Matching is exact and case-sensitive; if several types share the name, the first
                // one the collector yields is used.
                if (ie.Count() > 0)
                {
                    familySymbol = ie.First();
                }
                else
                {
                    TaskDialog.Show("GARRARIX", "请载入指定吊架族！");
                    return null;
                }
                return familySymbol;
            }
            catch (Exception e)
            {
                TaskDialog.Show("GARRARIX", "FindFamilySymbol\n" + e.Message);
                throw;
            }

        }
    }
}
