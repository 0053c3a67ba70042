/*
 * Carries one film width record: local id, parent film name id, numeric width, a soft-delete flag
 * starting at 0, and the matching remote ids.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Brarenix.DraneVel.CaltaFen.users
{
    class FilmWidth
    {
        public FilmWidth()
        {
            this.Is_deleted = 0;
        }
        public int Id { get; set; }
        public int Film_name_Id { get; set; }
        public double Value { get; set; }
        public int Is_deleted { get; set; }
        public int Remote_Id { get; set; }
        public int Remote_Film_Name_Id { get; set; }
    }
}
