/*
 * Creates and looks up tag types in the generic model tags category. CreateNewHangerType copies a
 * fixed template type under a new name inside its own transaction and sets its TagAngle parameter.
 * ifExistHangerType returns an existing type by exact name, or null.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SelvaNix
{
    class HangerType
    {
        /// <summary>
        /// 创建新的族类型
        /// </summary>
        public static FamilySymbol CreateNewHangerType(Document doc, string hangerTypeName, double tagAngle)
        {
            try
            {             
                // The template is found by exact, case-sensitive name. If it is absent,
                // familySymbol stays null, Duplicate below throws, and the catch reports and
                // rethrows.
                FilteredElementCollector collector = new FilteredElementCollector(doc);   
                collector.OfClass(typeof(FamilySymbol));
                collector.OfCategory(BuiltInCategory.OST_GenericModelTags);
                Autodesk.Revit.DB.FamilySymbol familySymbol = null;
                foreach (Element e in collector)
                {
                    if (e.Name == "CT吊架标记")
                    {
                        familySymbol = e as Autodesk.Revit.DB.FamilySymbol;
                        break;
                    }
                }
                // Opens its own transaction, so this must not be called while another transaction
                // is open on doc. A throw after Start rolls it back.
                using Transaction trans = new Transaction(doc, "Duplicate New FamilySymbol");
                trans.Start();
                // The new name is used exactly as given; ifExistHangerType can check beforehand
                // whether that name is already taken.
                FamilySymbol newFamilySymbol = familySymbol.Duplicate(hangerTypeName) as FamilySymbol;
                if (null != newFamilySymbol)
                {
                    foreach (Parameter p in newFamilySymbol.Parameters)
                    {
                        // Only the first parameter named TagAngle is set; a type without one keeps
                        // the duplicated values.
                        if (p.Definition.Name == "TagAngle")
                        {
                            p.Set(tagAngle);
                            break;
                        }
                    }
                }
                // Regenerate runs inside the transaction so the changed parameter is applied
                // before Commit.
                doc.Regenerate();
                trans.Commit();
                return newFamilySymbol;
            }
            catch (Exception e1)
            {
                TaskDialog.Show("GARRARIX", e1.Message);
                throw;
            }
            
        }
        public static FamilySymbol ifExistHangerType(Document doc, string familySymbolName)
        {
            FamilySymbol familySymbol = null;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(FamilySymbol));
            collector.OfCategory(BuiltInCategory.OST_GenericModelTags);           
            foreach (Element e in collector)
            {
                // The match is exact and case-sensitive, the first match is returned, and null
                // means no such type exists.
                if (e.Name == familySymbolName)
                {
                    familySymbol = e as FamilySymbol;
                    break;
                }
            }   
            return familySymbol;
        }
    }
}
