using Newtonsoft.Json.Linq;

namespace Brarenix.DraneVel.CaltaFen
{
    partial class FilmInventoryController
    {
    }
}
