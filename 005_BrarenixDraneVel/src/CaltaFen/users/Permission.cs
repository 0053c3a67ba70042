/*
 * Holds one permission record with local and remote ids, a name and a constant; Is_deleted starts
 * at 0.
 */
namespace Brarenix.DraneVel.CaltaFen.users
{
    class Permission
    {

        public Permission()
        {
            Is_deleted = 0;
        }

        public int Id { get; set; }
        public int Remote_Id { get; set; }
        public int Is_deleted { get; set; }
        public string Name { get; set; }
        public string Constant { get; set; }
    }
}
