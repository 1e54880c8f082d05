// A namespace of the validator family that ExportManager imports and that holds no type of its own in this slice.
namespace MCDatabaseValidator.Utils { }
