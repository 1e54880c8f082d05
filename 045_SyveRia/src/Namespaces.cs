// Namespaces that files of this part import but that hold none of the types those files use.
namespace SyveRia.Models.Collisions { }
namespace SyveRia.Models.SpaceAxis { }
namespace SyveRia.Models.ApertureSpace { }
namespace SyveRia.Services.Collisions { }
namespace SyveRia.Services.Geometry { }
namespace SyveRia.Services.Routers.Cell { }
namespace SyveRia.Interfaces.AStar.Services { }
namespace SyveRia.Utilities { }
