/*
 * Three selection filters for interactive picks, each admitting elements of exactly one built-in
 * category by comparing the category id; all reject sub-element references, so only whole elements
 * can be picked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace SelvaNix
{
    public class PipeAndCableTraySF :ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            int elecategoryId = element.Category.Id.IntegerValue;
            // Only cable trays pass; pipes and ducts are rejected by this check.
            if (elecategoryId == (int)BuiltInCategory.OST_CableTray)          // 线槽的Category
            {
                return true;
            }
            else
                return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }//end of PipeAndCableTraySF

    public class ReferencePlaneSF:ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            int elecategoryId = element.Category.Id.IntegerValue;
            // Reference planes belong to the OST_CLines category, so that id is what admits them
            // here.
            if (elecategoryId == (int)BuiltInCategory.OST_CLines)          // Referenceplane的Cateroty
            {
                return true;
            }
            else
                return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }//end of ReferencePlaneSF

    public class HangerSF:ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            int elecategoryId = elem.Category.Id.IntegerValue;
            // 选择关联模型的吊架实例，写出吊架的型钢Reference
            if (elecategoryId == (int)BuiltInCategory.OST_GenericModel)
            {
                return true;
            }
            else
                return false;
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }//end of HangerSF
}
