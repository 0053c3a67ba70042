using Brarenix.DraneVel.CaltaFen.exception;
using Brarenix.DraneVel.CaltaFen.exception.Dismiss;
using Brarenix.DraneVel.CaltaFen.user;
using Brarenix.DraneVel.CaltaFen.vehicle;
using Brarenix.DraneVel.CaltaFen.vehicle.exception;
using System.Data.SQLite;


namespace Brarenix.DraneVel.CaltaFen.users
{
	partial class RoleController
	{
 

	}
}
