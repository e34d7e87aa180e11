using System.Windows;

namespace UpdaterApp
{
    public partial class App : Application
    {
    }
}
