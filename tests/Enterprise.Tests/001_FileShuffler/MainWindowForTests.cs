// The tests build 001's RuleProcessor.cs into their own assembly (see the test csproj): Mono can't
// load a class whose field is a WPF Window, as the program's MainWindow is. This plain one takes its
// place; the static jobs under test never use it.
namespace FileShuffler
{
    public class MainWindow
    {
        public void ReloadRules()
        {
        }
    }
}
