// Namespaces that files of this part import but that hold none of the types those files use.
namespace SyveRia.Adapter.Data { }
namespace SyveRia.Adapter.Interfaces.Parameter { }
