/*
 * Gives Session a fresh empty store, then shows the Login page, so every start begins with no
 * stored values.
 */
using System.Collections.Generic;
using LormeTor.App_Code;
using LormeTor.Content_Pages;
using Xamarin.Forms;

namespace LormeTor
{
    public class App : Application
    {
        public App()
        {
            Session.Storage = new Dictionary<string, object>();
            MainPage = new Login();
        }
    }
}
