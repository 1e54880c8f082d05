/*
 * Passes user settings into and out of one modal settings form through static calls. The static
 * class keeps a single MainFrm taken once from MainFrm.GetInstance. InitDialog hands the form its
 * language and online location lists, StartDialog hands it a SettingsParams and shows it, and
 * GetParams reads back the form's current Params.
 */
namespace McUserSettingsUi
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;

    public class SettingsParams
    {
        private CPaths m_Paths = new CPaths();
		public int Language {get; set;}
        public string OnlineProductDbLocationDesc { get; set; }
        public RibbonStyle UserInterfaceStyle { get; set; }

        public CPaths Paths
        {
            get { return m_Paths; }
        }

        public bool ReloadUIOnStartUp { get; set; }

        public bool InsideAutoCAD { get; set; }
    };
    public static class CSimpleInterface
    {
        /// <summary>
        /// Created once, when the class is first used, and reused for every dialog shown.
        /// </summary>
        static private readonly MainFrm m_Form = MainFrm.GetInstance();
        
        //Blocks until a response is sent from the GUI
        public static int StartDialog(SettingsParams pParams)
		{
		    m_Form.Params = pParams;
            // Any result other than OK, such as Cancel or closing the window, is reported as -1;
            // OK gives 0.
            return m_Form.ShowDialog() == DialogResult.OK ? 0 : -1;
		}

        public static void InitDialog(Dictionary<int, string> pLanguages, List<string> pProductDbLocations)
        {
            m_Form.Languages = pLanguages;
            m_Form.OnlineDbLocations = pProductDbLocations;
        }
        public static SettingsParams GetParams()
        {
            return m_Form.Params;
        }
    }
}
