/*
 * Pairs an installer's code with the name written into the cut result when that code is entered.
 */
namespace Brarenix.DraneVel
{
    public class InstallerCode
    {
        public InstallerCode()
        {
            id = 0;
            name = "";
            code = "";
        }

        public int id { get; set; }
        public string name { get; set; }
        public string code { get; set; }
    }
}
