/*
 * Holds a database header as settable string properties. Clear resets four of them to empty
 * strings, and the constructor calls it so those four start empty rather than null.
 */
namespace RenroTo.Models {
    public class MCDatabaseHeader {
        ///////////////////////////////////////////////////////////////////////
        /// init  관련
        ///////////////////////////////////////////////////////////////////////
        #region // Construction & Destruction

        public MCDatabaseHeader() {
            Clear();
        }
        public string Manufacturer             { get; set; }
        public string ManufacturerABBR         { get; set; }

        public string DatabasePassword         { get; set; }

        public string Weblink                  { get; set; }

        public string VersionID                { get; set; }

        public string VersionIDFromDatabase    { get; set; }
        public string ProductInfo              { get; set; }
        /// <summary>
        /// VersionID, VersionIDFromDatabase and ProductInfo are not touched here, so after
        /// construction they stay null until assigned.
        /// </summary>
        public void Clear() {
            Manufacturer     = string.Empty;
            ManufacturerABBR = string.Empty;
            DatabasePassword = string.Empty;
            Weblink = string.Empty;
        }
    }

    #endregion
}
