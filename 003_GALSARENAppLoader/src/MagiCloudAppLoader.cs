/*
 * Loads add-in modules into AutoCAD at startup and again on request from a command. A registry
 * value names an XML list file. Each child element of the root marked autoload="true" has its text
 * joined to a Program Files subfolder, and paths that exist on disk are collected. Collected .dll
 * files are loaded as .NET assemblies and .arx files through AutoCAD's dynamic linker, with a
 * message box shown for each failure.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Microsoft.Win32;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace GALSARENAppLoader
{
        /// <summary>
        /// AutoCAD calls Initialize when this extension assembly loads, so the listed apps load
        /// without any user action.
        /// </summary>
        public class MagiCloudAppLoader : IExtensionApplication
        {
            const string GALSARENRegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Welvidor Oy\MagiCloud Connect";
            const string GALSARENAppsRegistryValue = "MCApps";
            const string GALSARENProgramFilesSubFolder = @"\MagiCloud Connect\Acad\";
            public void Initialize()
            {
                LoadGALSARENApps();
            }
            void IExtensionApplication.Terminate()
            {
            }
            /// <summary>
            /// Lets a user repeat the whole load from the command line, for example after editing
            /// the XML list.
            /// </summary>
            [CommandMethod("MCCLOAD")]
            public void GALSARENLoad()
            {
                LoadGALSARENApps();
            }
            private void LoadGALSARENApps()
            {
                List<string> galsarenApps = GetGALSARENApps();
                foreach (string galsarenApp in galsarenApps)
                {
                    // The extension is lowercased before comparing, so "Tool.DLL" matches; files
                    // with other extensions are skipped.
                    if (Path.GetExtension(galsarenApp).ToLower() == ".dll")
                    {
                        try
                        {
                            Assembly.LoadFrom(galsarenApp);
                        }
                        catch (System.Exception)
                        {
                            MessageBox.Show("Failed to load: " + galsarenApp, "MagiCloud Connect");
                        }
                    }
                    if (Path.GetExtension(galsarenApp).ToLower() == ".arx")
                    {
                        try
                        {
                            SystemObjects.DynamicLinker.LoadModule(galsarenApp, true, false);
                        }
                        catch (System.Exception)
                        {
                            MessageBox.Show("Failed to load: " + galsarenApp);
                        }
                    }
                }
            }
            private List<string> GetGALSARENApps()
            {
                List<string> apps = new List<string>();
                try
                {
                    string galsarenAppsFile = "";
                    // A missing value yields the third argument as a fallback path, while a
                    // missing key yields null, so Load throws and the outer catch returns an empty
                    // list.
                    galsarenAppsFile = (string)Registry.GetValue(GALSARENRegistryPath, GALSARENAppsRegistryValue, "D:\\GALSARENSelToolLoader\\GALSARENSelToolLoader\\GALSARENSelToolLoader\\Apps\\GALSARENApps.xml");
                    
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the loader from fetching external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.Load(galsarenAppsFile);
                    XmlElement root = doc.DocumentElement;
                    XmlNodeList nodeList;
                    nodeList = root.SelectNodes("/GALSARENApp");
                    // Only direct children of the root are examined, whatever their element name.
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        try
                        {
                            // A node without an autoload attribute throws here, and the inner
                            // catch skips only that node; the match is case-sensitive, so "True"
                            // is not loaded.
                            if (node.Attributes["autoload"].Value == "true")
                            {
                                // Inner text "Tool.dll" becomes the Program Files folder plus the
                                // subfolder constant plus "Tool.dll".
                                string appFileName = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + GALSARENProgramFilesSubFolder + node.InnerText;
                                if (File.Exists(appFileName))
                                    apps.Add(appFileName);
                            }
                        }
                        catch(System.Exception)
                        {
                            
                        }
                    }
                }
                catch (System.Exception)
                {
                    
                }
                return apps;
            }
        }
}
