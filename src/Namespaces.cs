// Namespaces that files import (using common; using SkillAttack; using Dlog;) but take nothing from.
namespace common { }
namespace SkillAttack { }
namespace Dlog { }
