// Stand-in for the add-on's command-line commands that the plug-ins send: each reads its answers and places a part through the server.
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace PelsaVik
{
    public static class AddOnCommands
    {
        static Editor Editor => Application.DocumentManager.MdiActiveDocument.Editor;

        static string Ask(string prompt)
        {
            var result = Editor.GetString(prompt);
            return result.Status == PromptStatus.OK ? result.StringResult : null;
        }

        /// <summary>Asks for the insertion point and places the part; no point places nothing.</summary>
        static void Place(string qpdClass, XElement part, params XElement[] product)
        {
            var point = Editor.GetPoint("Insertion point");
            if (point.Status != PromptStatus.OK) return;
            part.Add(new XElement("Position", new XElement("WCS", AddOnServer.FormatPoint(point.Value))));
            var command = new XElement("CreatePart", new XElement("QPDClass", new XElement("Name", qpdClass)), product, part);
            var server = (AddOnServer)AcadStandIn.ActiveObjects.ByProgId["PelsaVik.BelviLix"];
            if (server.createPart(command.ToString(), out string handle) < 0) Editor.WriteMessage("\n" + server.getLastError() + "\n");
        }

        static XElement Define(string qpdClass) => new XElement("Part", new XElement("Type", new XElement("Define", BelviLix.Plugins.MagiDefines.GetTypeDefineByQPDClassName(qpdClass))));

        /// <summary>-MAGIINSPROD: product database file, product class and product id; the part takes the user code the project holds the product under.</summary>
        [CommandMethod("MAGIINSPROD")]
        public static void InsertProduct()
        {
            string file = Ask("Product database"), qpdClass = Ask("Product class"), id = Ask("Product id");
            if (id == null) return;
            Place(qpdClass, Define(qpdClass), new XElement("Database", file), new XElement("Productkey", id), new XElement("Usercode", ((AddOnServer)AcadStandIn.ActiveObjects.ByProgId["PelsaVik.BelviLix"]).ProjectUserCode(id)));
        }

        /// <summary>The air device inserts: product id, variant code, size index, installation mode, grille angle, air flow (l/s) and collar length (mm).</summary>
        static void InsertAirDevice(string qpdClass)
        {
            string id = Ask("Product id"), userCode = Ask("Variant code"), sizeIndex = Ask("Size index"), mode = Ask("Installation mode"),
                angle = Ask("Grille angle"), flow = Ask("Air flow"), collar = Ask("Collar length");
            if (collar == null) return;
            var part = Define(qpdClass);
            part.Add(new XElement("Installation", new XElement("Mode", mode)), new XElement("GrilleAngle", angle),
                new XElement("qv_set", new XElement("ls", flow)), new XElement("CollarLength", collar));
            Place(qpdClass, part, new XElement("Productkey", id), new XElement("Usercode", userCode), new XElement("Sizeindex", sizeIndex));
        }

        [CommandMethod("MAGIOUTX")] public static void InsertOutdoorDevice() => InsertAirDevice("dOutdoorType");
        [CommandMethod("MAGIDSUX")] public static void InsertSupplyDevice() => InsertAirDevice("dSupplyType");
        [CommandMethod("MAGIDEXX")] public static void InsertExtractDevice() => InsertAirDevice("dExtractType");
        [CommandMethod("MAGIDETX")] public static void InsertExhaustDevice() => InsertAirDevice("dExhaustType");

        /// <summary>_MAGIOTHX: product id and variant code of another duct component.</summary>
        [CommandMethod("MAGIOTHX")]
        public static void InsertOtherComponent()
        {
            string id = Ask("Product id"), userCode = Ask("Variant code");
            if (userCode == null) return;
            Place("dOtherComponentType", Define("dOtherComponentType"), new XElement("Productkey", id), new XElement("Usercode", userCode));
        }

        /// <summary>MAGIRAD2: a radiator at the given point.</summary>
        [CommandMethod("MAGIRAD2")]
        public static void InsertRadiator() => Place("hRadiatorType", Define("hRadiatorType"));
    }
}
