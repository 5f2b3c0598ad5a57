/*
 * Builds the shell that checkStatus makes the root page for a logged-in user, and registers the
 * MenuPage and MyProfile routes so Shell navigation can reach those pages by name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoVio.Model;
using PelvoVio.Views;
using PelvoVio.Views.Profile;


namespace PelvoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();

            Routing.RegisterRoute("MenuPage", typeof(MenuPage));
            Routing.RegisterRoute("MyProfile", typeof(MyProfile));
        }
    }
}
