// Namespaces that files of this project import and that hold no type: a namespace without types
// exists only where it is declared, so the usings need them declared here.
namespace Ghost.Core.Assets { }
namespace Ghost.Core.Json { }
namespace Ghost.Core.Linq { }
namespace Ghost.Core.Security.Session { }
