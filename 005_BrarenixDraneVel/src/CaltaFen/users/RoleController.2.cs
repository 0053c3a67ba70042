using System.Data.SQLite;


namespace Brarenix.DraneVel.CaltaFen.users
{
	partial class RoleController
	{
 

	}
}
