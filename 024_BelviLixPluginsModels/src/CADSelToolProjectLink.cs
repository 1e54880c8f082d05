namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// Holds the required extended data information for project creation.
    /// </summary>
    public class CADSelToolProjectLink
    {
        public string StorageGuid { get; set; }
        public string StorageName { get; set; }
        public string FieldName { get; set; }
        public string FieldNameProjExtId { get; set; }
        public string ProjectId { get; set; }
        public string ProjectExternalId { get; set; }
    }
}
