/*
 * Sets up the tray application from its command-line values. The parameters fill the registry's
 * application, platform, version and UI language. The news timer on the tray icon is then started,
 * and the Windows Forms message loop runs until the application exits. After the loop returns,
 * Stop disposes and clears the tray icon, so a later Dispose only resets the registry's
 * application, platform and version strings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MagiCloudCommon;
using Forms = System.Windows.Forms;
using System.Collections.ObjectModel;

namespace MagiSystray
{
    public class MagiSystrayApp : IDisposable
    {
        public ProcessIcon TrayIcon { get; set; } = new ProcessIcon();
        private MagiRegistry Registry { get; set; } = new MagiRegistry();
        /// <summary>
        /// Built anew on each access. Keys carry a "ci:" prefix and are matched after the incoming
        /// value is lowercased, so "ci:FR" maps to French while a bare "fr" falls back to English.
        /// </summary>
        private static Dictionary<string, MagiRegistry.UILanguageEnum> UILanguageMappings => new Dictionary<string, MagiRegistry.UILanguageEnum>()
        {
            ["ci:en"] = MagiRegistry.UILanguageEnum.English,
            ["ci:fr"] = MagiRegistry.UILanguageEnum.French,
            ["ci:de"] = MagiRegistry.UILanguageEnum.German,
            ["ci:ru"] = MagiRegistry.UILanguageEnum.Russian,
            ["ci:zh-cn"] = MagiRegistry.UILanguageEnum.Chinese,
            ["ci:es"] = MagiRegistry.UILanguageEnum.Spanish
        };

        public void Run(ReadOnlyCollection<string> parameters)
        {
            Registry.NewsIsBeingShown = false;
            // Blank entries are dropped, so positions shift: ["A", "", "Revit"] becomes ["A",
            // "Revit"], which makes "Revit" the platform. With no parameters, three empty strings
            // are used.
            var appInfos = parameters?.Count > 0 ? parameters.Where(p => !string.IsNullOrWhiteSpace(p)).ToList() : new List<string> { "", "", "" };
            if (appInfos.Count < 4)
            {
                // Pads to four entries so that indexes 0 to 3 below always exist. For example, two
                // entries get two empty strings appended.
                Enumerable.Range(1,4 - appInfos.Count).ToList().ForEach(r => appInfos.Add(""));
            }
            Registry.Application = appInfos[0];
            Registry.Platform = appInfos[1];
            Registry.Version = appInfos[2];
            var language = appInfos[3].ToLower();
            Registry.ActiveUILanguage = UILanguageMappings.ContainsKey(language) ? UILanguageMappings[language] : MagiRegistry.UILanguageEnum.English;
            StartNews();
            // Blocks here until the message loop exits; Stop runs only afterwards.
            Forms.Application.Run();
            Stop();
        }

        public void StartNews()
        {
            if (!TrayIcon.ShowNewsTimer.Enabled)
            {
                TrayIcon.ShowNewsTimer.Start();
            }
        }
        public void Stop()
        {
            TrayIcon.Dispose();
            TrayIcon = null;
        }
        public void Dispose()
        {
            TrayIcon?.Dispose();
            Registry.Application = "";
            Registry.Platform = "";
            Registry.Version = "";
        }
    }
}
