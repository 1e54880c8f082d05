/*
 * Adapts the shunt commands to the CAD host. Each command override first calls InitializeApp,
 * which refreshes platform settings and checks that the add-on and a project are loaded; if that
 * fails, the command returns without calling the base. Otherwise, when the caller passed no shunt,
 * the user picks one in the drawing. ShuntSelection rebuilds a Shunt from XML kept in an Xrecord
 * on the picked part, and takes its system ids from the drawing. The constructor swaps the static
 * ShuntService, so base-class logic runs against the CAD service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BelviLix.Plugins.Application.Shunt;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Services;

namespace BelviLix.Plugins.CAD.Shunt
{
    public class ShuntCADApplication : ShuntApplication
    {
        /// <summary>
        /// Cached once in the constructor and used for attribute reads in ShuntSelection; other
        /// calls fetch the singleton again through GetMagiComUtilsInstance.
        /// </summary>
        private readonly MagiComUtils magiComUtils;

        public ShuntCADApplication(string pluginName) : base(pluginName)
        {
            // ShuntService is static on the base type, so this assignment affects every
            // ShuntApplication instance, not just this one.
            ShuntApplication.ShuntService = new ShuntCADService();
            magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
        }

        public override void CommandInsert(int webApp = 1)
        {
            if (!InitializeApp(true))
            {
                return;
            }

            base.CommandInsert(webApp);
        }

        /// <summary>
        /// The prompt is used only when shunt is null; userPrompt itself is not forwarded to the
        /// base command.
        /// </summary>
        public override void CommandUpdate(Models.Shunt.Shunt shunt = null, int webApp = 1,
            string userPrompt = null)
        {
            if (!InitializeApp(true))
            {
                return;
            }

            string prompt = userPrompt ?? "Select the shunt unit to be updated";
            base.CommandUpdate(shunt ?? ShuntSelection(prompt), webApp);
        }

        public override void CommandRecalculate(Models.Shunt.Shunts shunts = null,
            int webApp = 1, string userPrompt = null)
        {
            if (!InitializeApp(true))
            {
                return;
            }

            // An empty Shunts collection reaches the base when the user picks nothing valid,
            // because ShuntsSelection never returns null.
            string prompt = userPrompt ?? "Select the shunt unit(s) for recalculation, accept with ENTER";
            base.CommandRecalculate(shunts ?? ShuntsSelection(prompt), webApp);
        }

        public override void CommandMirror(Models.Shunt.Shunt originalShunt = null,
            string userPrompt = null)
        {
            if (!InitializeApp(true))
            {
                return;
            }

            var prompt = userPrompt ?? "Select the shunt unit to be mirrored";
            base.CommandMirror(originalShunt ?? ShuntSelection(prompt));
        }

        public override void CommandCopy(Models.Shunt.Shunt shunt = null, string userPrompt = null)
        {
            if (!InitializeApp(true))
            {
                return;
            }

            string prompt = userPrompt ?? "Select the shunt unit to be copied";
            base.CommandCopy(shunt ?? ShuntSelection(prompt));
        }

        public override void CommandView(Models.Shunt.Shunt shunt = null,
            string userPrompt = null)
        {
            if (!InitializeApp(true))
            {
                return;
            }

            string prompt = userPrompt ?? "Select the shunt unit to view the technical data";
            base.CommandView(shunt ?? ShuntSelection(prompt));
        }

        /// <summary>
        /// Only the first list is filled from CAD piping systems; systems2 is always set to null
        /// here.
        /// </summary>
        public override void GetHeatingAndCoolingSystems(
            ref List<BelviLixProjectSystem> systems1, ref List<BelviLixProjectSystem> systems2)
        {
            systems1 = CADSystemsService.GetPipingHeatingAndCoolingSystems();
            systems2 = null;
        }

        /// <summary>
        /// systems2 is ignored. The result holds exactly one supply-and-return id when the dialog
        /// is confirmed, and is empty when ShowDialog returns false or null.
        /// </summary>
        public override List<string> PrimarySystemSelection(List<BelviLixProjectSystem> systems1,
            List<BelviLixProjectSystem> systems2)
        {
            List<string> result = new List<string>();
            SystemSelectionDialog systemSelectionDialog =
                new SystemSelectionDialog(CustomerData.ApplicationName, systems1);
            bool? dialogResult = systemSelectionDialog.ShowDialog();
            if (dialogResult == true)
            {
                result.Add(systemSelectionDialog.SupplyAndReturnSystemId);
            }

            return result;
        }

        /// <summary>
        /// Returns the first picked object that passes every check. A failing object shows a
        /// message and the loop moves on to the next handle. The method returns null when the
        /// selection is not eOk or when no object passes.
        /// </summary>
        protected Models.Shunt.Shunt ShuntSelection(string userPrompt)
        {
            SelectObjectsRetVal selectionResult = SelectObjectsRetVal.Init;
            AcadHandlesList selectedObjectsList = ACADUtils.SelectObjects(userPrompt, ref selectionResult, true);
            if (selectionResult == SelectObjectsRetVal.eOk)
            {
                foreach (string handle in selectedObjectsList.GetHandlesList())
                {
                    try
                    {
                        string type = magiComUtils.GetPartAttribute<string>(handle, "/part/type/define");
                        if (type != "EWAPART_SHUNT")
                        {
                            throw new Exception("Selected object is not a shunt unit.");
                        }

                        string shuntXmlString = XDataUtils.GetXrecord(handle, CustomerData.XRecordApplicationName,
                            "shuntAsXML");
                        if (string.IsNullOrEmpty(shuntXmlString))
                        {
                            throw new Exception("Unable to access shunt metadata.");
                        }

                        Models.Shunt.Shunt shunt = XmlSerializeUtils.DeserializeObject<Models.Shunt.Shunt>(shuntXmlString);
                        // Handle and the primary system id come from the drawing and overwrite
                        // whatever the deserialized XML held.
                        shunt.Handle = handle;
                        shunt.PrimCircuit.SystemId1 = magiComUtils.GetPartAttribute<string>(handle, "/part/system/id");

                        // Reassigning the variable does not disturb the running foreach, which
                        // already enumerates the list returned earlier by GetHandlesList. From
                        // here on, the variable holds the package parts of this shunt.
                        selectedObjectsList = MagiComUtils.GetMagiComUtilsInstance().GetPackagePartList(handle);
                        if (selectedObjectsList.Any())
                        {
                            // The secondary circuit's system id is read from the second handle of
                            // the package part list.
                            shunt.SecCircuit.SystemId1 = magiComUtils.GetPartAttribute<string>(
                                selectedObjectsList.GetHandlesList()[1], "/part/system/id");
                        }
                        else
                        {
                            // This exception carries no text, so the message box shows only the
                            // "Shunt selection failed." heading.
                            throw new Exception();
                        }

                        return shunt;
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show("Shunt selection failed." + System.Environment.NewLine + exception.Message,
                            CustomerData.ApplicationNameAndVersion, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Seeding shunt with a non-null instance makes the loop prompt at least once. It keeps
        /// prompting until ShuntSelection returns null, which happens on ENTER or cancel and also
        /// after a failed pick. Repeated picks with the same Handle are added only once.
        /// </summary>
        protected Models.Shunt.Shunts ShuntsSelection(string userPrompt)
        {
            Models.Shunt.Shunts result = new Models.Shunt.Shunts();
            Models.Shunt.Shunt shunt = new Models.Shunt.Shunt();

            while (shunt != null)
            {
                shunt = ShuntSelection(userPrompt);
                if (shunt != null && !result.Any(sh => sh.Handle.Equals(shunt.Handle)))
                {
                    result.Add(shunt);
                }
            }

            return result;
        }

        /// <summary>
        /// Any exception, including one from ReadPlatformSettings, is reported in a message box and
        /// turns into false. When CustomerData is null, the settings refresh is skipped but the
        /// check still runs.
        /// </summary>
        protected bool InitializeApp(bool checkBelviLix = true)
        {
            try
            {
                if (CustomerData != null)
                {
                    CustomerData.PlatformSettings = MagiComUtils.GetMagiComUtilsInstance().ReadPlatformSettings();
                }

                // The numeric argument is passed unchanged to the add-on check; passing false for
                // checkBelviLix skips this check and only refreshes settings.
                if (checkBelviLix &&
                    !MagiComUtils.GetMagiComUtilsInstance().IsBelviLixAndProjectLoaded(20220000, true))
                {
                    throw new Exception("Correct BelviLix version and open project is required for this operation. Two latest BelviLix versions supported.");
                }

                return true;
            }
            catch (Exception exception)
            {
                // The null-conditional access keeps the error path working when CustomerData is
                // null; the caption is then null.
                MessageBox.Show(exception.Message, CustomerData?.ApplicationName, MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }

            return false;
        }
    }
}
