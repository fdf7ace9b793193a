/*
 * Locates a Revit link of the active document and opens that link's file as a separate Document. A
 * lookup cuts a link instance's name at ".rvt" and gathers the absolute paths of the Revit-link
 * file references. It then picks the first path containing that name and hands it to
 * OpenDocumentFile. GetLinkFile takes the first link instance whatever its name, while the three
 * discipline lookups take the first instance whose name contains one of two fixed markers. The try
 * blocks report failures in a TaskDialog and rethrow, so a caller gets both the dialog and the
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SelvaNix
{
    /// <summary>
    /// Finds linked models of the active document and opens them by path. Every lookup shows a
    /// dialog on error and then rethrows; a civil, MEP or sprinkler link not found gives null.
    /// </summary>
    class FileOper
    {
        /// <summary>
        /// 获取桥架链接文件
        /// </summary>
        public static Document GetLinkFile(UIApplication uiApp,Document doc)
        {
            // A failure inside GetLinkFileName or GetAllLinkFilePath shows that method's own
            // message first and then this prompt before the exception reaches the caller.
            try
            {
                // With no link instance the name is empty. Every string contains the empty string,
                // so the first path in the list is then chosen.
                string fileName = GetLinkFileName(doc);
                List<String> allLinkFilePath = GetAllLinkFilePath(doc);
                string linkFile = GetLinkFilePath(allLinkFilePath, fileName);
                // The path comes from the link's file reference, so the file itself is opened as
                // its own document rather than reading the link instance inside doc.
                Document linkDoc = uiApp.Application.OpenDocumentFile(linkFile);
                return linkDoc;
            }
            catch (Exception)
            {
                TaskDialog.Show("GARRARIX", "请选择正确的桥架后重试");
                throw;
            }
        }
        /// <summary>
        /// 获取当前项目的桥架链接文件名称
        /// </summary>
        /// <param name="doc">当前活动的文档</param>
        /// <returns>文件名称</returns>
        public static string GetLinkFileName(Document doc)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                // The links category and the Instance class filter together, so the null check
                // below only guards the cast.
                collector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance));
                foreach (Element e in collector)
                {
                    Instance ins = e as Instance;
                    if (ins != null)
                    {
                        // The name is cut at the first ".rvt", so "Tray.rvt : 1" gives "Tray".
                        // Only the first instance yielded is used. A name without ".rvt" makes
                        // IndexOf return -1, and Substring then throws into the catch.
                        String fileName = (e.Name).Substring(0, (e.Name).IndexOf(".rvt"));
                        return fileName;
                    }
                }
                return "";
            }
            catch (Exception e1)
            {
                TaskDialog.Show("GARRARIX", "FileOper.GetLinkFileName\n" + e1.Message);
                throw;
            }
        }

        /// <summary>
        /// 获取项目中所有链接文件的路径
        /// </summary>
        public static List<string> GetAllLinkFilePath(Document doc)
        {
            try
            {
                List<String> filePathList = new List<String>();
                // These are the ids of elements in doc that refer to external files. Only
                // references of the Revit link type are kept below, so other kinds of references
                // are skipped, and an empty list means no Revit links.
                ICollection<ElementId> allReferenceId = ExternalFileUtils.GetAllExternalFileReferences(doc);
                foreach (ElementId allRefId in allReferenceId)
                {
                    if (doc.GetElement(allRefId).IsExternalFileReference())
                    {
                        ExternalFileReference fileReference = doc.GetElement(allRefId).GetExternalFileReference();
                        if (fileReference.ExternalFileReferenceType == ExternalFileReferenceType.RevitLink)
                        {
                            // The absolute path becomes a plain string so that a link name can be
                            // matched against it with Contains.
                            filePathList.Add(ModelPathUtils.ConvertModelPathToUserVisiblePath(fileReference.GetAbsolutePath()));
                        }
                    }
                }
                return filePathList;
            }
            catch (Exception e1)
            {
                TaskDialog.Show("GARRARIX", "FileOper.GetAllLinkFilePath\n" + e1.Message);
                throw;
            }
        }
        /// <summary>
        /// 从项目中所有链接文件的路径列表中选择出需要的文件
        /// </summary>
        public static string GetLinkFilePath(List<String> filePathList,string linkFileName)
        {
            // The first path containing the name wins, using an ordinal, case-sensitive test, so
            // "Tray" also matches "D:\M\Tray2.rvt" if that path comes earlier. No match gives an
            // empty string, not null.
            foreach (String temp in filePathList)
            {
                if (temp.Contains(linkFileName))
                {
                    return temp;
                }
            }
            return "";
        }
        /// <summary>
        /// Matches the same way as GetLinkFilePath; the discipline lookups below call this one.
        /// </summary>
        public static string GetSingleLinkFilePath(List<String> filePathList, string linkFileName)
        {
            foreach (String temp in filePathList)
            {
                if (temp.Contains(linkFileName))
                {
                    return temp;
                }
            }
            return "";
        }
        //💋💋获取土建模型链接文件
        public static Document GetSTLinkFile(UIApplication uiApp, Document doc)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance));
                string linkFileName = null;
                foreach (Element e in collector)
                {
                    Instance ins = e as Instance;
                    if (ins != null)
                    {
                        // This is a case-sensitive substring test, so a marker anywhere in the
                        // instance name selects the link, and the first hit ends the loop.
                        if ((e.Name).Contains("土建") || (e.Name).Contains("ST"))
                        {
                            linkFileName =(e.Name).Substring(0, (e.Name).IndexOf(".rvt"));
                            break;
                        }

                    }
                }
                // With no matching link the dialog is shown and null returned.
                if (null == linkFileName)
                {
                    TaskDialog.Show("GARRARIX", "找不到链接土建模型！！");
                    return null;
                }
                // The file-reference scan runs only after a matching name was found.
                List<String> allLinkFilePath = GetAllLinkFilePath(doc);
                string linkFile = GetSingleLinkFilePath(allLinkFilePath, linkFileName);
                Document linkDoc = uiApp.Application.OpenDocumentFile(linkFile);
                return linkDoc;
            }
            catch (Exception e1)
            {
                TaskDialog.Show("GARRARIX", "FileOper.GetLinkFile\n" + e1.Message);
                throw;
            }
        }
        //💋💋获取MEP模型链接文件
        public static Document GetMEPLinkFile(UIApplication uiApp, Document doc)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance));
                string linkFileName = null;
                foreach (Element e in collector)
                {
                    Instance ins = e as Instance;
                    if (ins != null)
                    {
                        if ((e.Name).Contains("机电") || (e.Name).Contains("MEP"))
                        {
                            linkFileName = (e.Name).Substring(0, (e.Name).IndexOf(".rvt"));
                            break;
                        }

                    }
                }
                // With no qualifying instance, null is returned without an exception, so callers
                // must check the result for null.
                if (null == linkFileName)
                {
                    TaskDialog.Show("GARRARIX", "找不到链接机电模型！！");
                    return null;
                }
                List<String> allLinkFilePath = GetAllLinkFilePath(doc);
                string linkFile = GetSingleLinkFilePath(allLinkFilePath, linkFileName);
                Document linkDoc = uiApp.Application.OpenDocumentFile(linkFile);
                return linkDoc;
            }
            catch (Exception e1)
            {
                TaskDialog.Show("GARRARIX", "FileOper.GetLinkFile\n" + e1.Message);
                throw;
            }
        }
        //💋💋获取喷淋模型链接文件
        public static Document GetSprayLinkFile(UIApplication uiApp, Document doc)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(doc);
                collector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance));
                string linkFileName = null;
                foreach (Element e in collector)
                {
                    Instance ins = e as Instance;
                    if (ins != null)
                    {
                        if ((e.Name).Contains("喷淋") || (e.Name).Contains("PL"))
                        {
                            linkFileName = (e.Name).Substring(0, (e.Name).IndexOf(".rvt"));
                            break;
                        }

                    }
                }
                if (null == linkFileName)
                {
                    TaskDialog.Show("GARRARIX", "找不到链接喷淋模型！！");
                    return null;
                }
                List<String> allLinkFilePath = GetAllLinkFilePath(doc);
                string linkFile = GetSingleLinkFilePath(allLinkFilePath, linkFileName);
                // If no path contains the name, the empty string is passed to OpenDocumentFile,
                // and anything it throws is reported by the catch and rethrown.
                Document linkDoc = uiApp.Application.OpenDocumentFile(linkFile);
                return linkDoc;
            }
            catch (Exception e1)
            {
                TaskDialog.Show("GARRARIX", "FileOper.GetSprayLinkFile\n" + e1.Message);
                throw;
            }
        }
    }
}
