/*
 * Keeps the signed-in user in a static field and in Application.Properties, and swaps the root
 * page between the login page, the menu page and the shell. On start, checkStatus reads the stored
 * flag and the XML user to decide whether to restore the session. SetUserDetails writes the user
 * as XML, and ClearUserDetails wipes every stored property.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xamarin.Forms;
using PelvoVio.Views;
using PelvoVio.Model;

namespace PelvoVio
{
    public partial class App : Application
    {
        /// <summary>
        /// Every page shares this user through App; it starts as an empty User, and after
        /// ClearUserDetails it is null.
        /// </summary>
        public static User currUser = new User();
        public static DataManager DataManager { get; set; }
        public App()
        {
            InitializeComponent();
        }

        public static void SetMainPage()
        {
            Current.MainPage = new MenuPage();
        }

        public static void SetNavPage()
        {
            Current.MainPage = new AppShell();
        }

        public static void NavToLoginPage()
        {
            Current.MainPage = new MainPage();
        }

        public static void SetUserDetails(User user)
        {
            // Application.Properties keeps only primitive values, so the user is stored as XML.
            var xml = new StringWriter();
            new XmlSerializer(typeof(User)).Serialize(xml, user);
            App.Current.Properties["user"] = xml.ToString();
            currUser = user;
            App.Current.SavePropertiesAsync();
        }

        public static void ClearUserDetails()
        {
            currUser = null;
            App.Current.Properties["user"] = currUser;
            // Clear removes every stored key, including IsLoggedIn, so the next checkStatus goes
            // to the login page.
            App.Current.Properties.Clear();
            App.Current.SavePropertiesAsync();
        }

        public static void checkStatus()
        {
            // Opens the tabs for the stored user only when "IsLoggedIn" is stored and converts to
            // true; a missing key shows login.
            if (App.Current.Properties.ContainsKey("IsLoggedIn") && Convert.ToBoolean(App.Current.Properties["IsLoggedIn"]) == true)
            {               
                // Reverses the XML written by SetUserDetails, so it expects "user" to be stored
                // alongside the flag.
                currUser = (User)new XmlSerializer(typeof(User)).Deserialize(new StringReader((string)App.Current.Properties["user"]));
                SetNavPage();
            }
            else
            {
                NavToLoginPage();
            }
        }
            
        protected override void OnStart()
        {
            checkStatus();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
