/*
 * Builds the app: loads its XAML, adds a certificate check, stores a Dbkey value once, and opens
 * the login page in a navigation stack at start.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Accepts a server certificate only when no SSL policy errors are reported.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
            // Preferences persist across launches, so the GUID is created only on first run or
            // after the value is cleared.
            if (string.IsNullOrEmpty(Preferences.Get("Dbkey", string.Empty)))
            {
                Preferences.Set("Dbkey", System.Guid.NewGuid().ToString());
            }
        }

        protected override void OnStart()
        {
            // NavigationPage lets Login push further pages.
            MainPage = new NavigationPage(new Views.SignIn.Login());
        }
    }
}
