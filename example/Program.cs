// Plays the host's part: an application with an active document, then each command that the
// add-in manifest beside SelvaNix.dll names, created by its class name and executed.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

Application application = new Application();
Document document = new Document(application, "示例项目.rvt");
UIApplication uiApplication = new UIApplication(application) { ActiveUIDocument = new UIDocument(document) };

string folder = AppContext.BaseDirectory;
XDocument manifest = XDocument.Load(Path.Combine(folder, "SelvaNix.addin"));
foreach (XElement addIn in manifest.Root.Elements("AddIn").Where(a => (string)a.Attribute("Type") == "Command"))
{
    Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Element("Assembly")));
    Type type = assembly.GetType((string)addIn.Element("FullClassName"), true);
    IExternalCommand command = (IExternalCommand)Activator.CreateInstance(type);
    string message = string.Empty;
    Result result = command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
    Console.WriteLine(type.Name + ": " + result);
}
