using System.Windows;

namespace naloga_01
{
    /// <summary>
    /// Vstopna točka aplikacije
    /// </summary>
    public partial class App : Application
    {
    }
}
