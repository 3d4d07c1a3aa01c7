/*
 * Hosts the Xamarin.Forms application and a lazily created shared instance that carries the
 * Facebook OAuth settings, the authentication controller and the master page. The first read of
 * Instance builds all three. GetMainPage then uses that controller to choose the first screen, so
 * it must be called on the Instance object and not on an App built directly.
 */
using System;
using Xamarin.Forms;
using LanbeVik.Control;
using LanbeVik.Model;
using LanbeVik.View;

namespace LanbeVik
{
    public class App : Application
    {
        public static volatile App _Instance;
        private static object _SyncRoot = new object();

        private NavigationPage _NavPage;
        MasterPage MasterPage;
        ControleConfiguracaoAutenticacaoApp ControleApp;


        /// <summary>
        /// Sets MainPage only when asked; Instance passes false and leaves the page choice to
        /// GetMainPage.
        /// </summary>
        public App(bool setPage)
        {
            if (setPage)
                MainPage = NavegacaoPage.NavegacaoAtual;
        }

        public static App Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the second test inside the lock stops two threads from both creating
                // one.
                if (_Instance == null)
                {
                    lock (_SyncRoot)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new App(false);
                            _Instance.OAuthSettings = new OAuthSettings(
                                "YOUR_FACEBOOK_APP_ID",
                                "public_profile,email",
                                "https://m.facebook.com/dialog/oauth/",
                                "http://www.facebook.com/connect/login_success.html"
                                );
                        }
                    }
                    // Built after the instance exists so that the master page receives this same
                    // controller.
                    _Instance.ControleApp = new ControleConfiguracaoAutenticacaoApp();
                    _Instance.MasterPage = new MasterPage(App._Instance.ControleApp);
                }
                return _Instance;
            }
        }

        public OAuthSettings OAuthSettings { get; private set; }

        public Page GetMainPage()
        {
            // Each call builds a new navigation page with the same green bar and replaces
            // _NavPage. A client already registered goes to the login page, otherwise straight to
            // the master page.
            if (ControleApp.JaTemCadastro)
                _NavPage = new NavigationPage(new LoginPage(ControleApp))
                {
                    BarBackgroundColor = Color.FromHex("FF00762B"),
                    BarTextColor = Color.White
                };
            else
                _NavPage = new NavigationPage(MasterPage)
                {
                    BarBackgroundColor = Color.FromHex("FF00762B"),
                    BarTextColor = Color.White
                };


            return _NavPage;
        }

        public void LogouComFacebookAuth(string token, int expire, DateTime dataExpire)
        {
            ControleApp.LogouComFacebookAuth(token, expire, dataExpire);
        }

        public System.Action SuccessfulLoginAction
        {
            get
            {
                // Each read returns a new delegate; when run, it pops the current navigation stack
                // back to its root without awaiting the returned task.
                return new Action(() =>
                    {
                        NavegacaoPage.NavegacaoAtual.PopToRootAsync();
                    });
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
