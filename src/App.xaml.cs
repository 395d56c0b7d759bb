using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;
using System.IO;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace TelemetryMobileService
{
    /// <summary>
    /// Starts the app and holds the client of the mobile service backend.
    /// </summary>
    sealed partial class App : Application
    {
        /// <summary>
        /// Client of the backend, made once from the Service and AppKey in Config.json.
        /// </summary>
        public static MobileServiceClient MobileService = CreateMobileService();

        public App()
        {
            this.InitializeComponent();
        }

        private static MobileServiceClient CreateMobileService()
        {
            Config config = JsonConvert.DeserializeObject<Config>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config.json")));
            return new MobileServiceClient(config.Service, config.AppKey);
        }

        /// <summary>
        /// Handles the launch of the app: shows MainPage, which loads the list.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            Frame rootFrame = Window.Current.Content as Frame;
            if (rootFrame == null)
            {
                rootFrame = new Frame();
                Window.Current.Content = rootFrame;
            }

            if (rootFrame.Content == null)
            {
                rootFrame.Navigate(typeof(MainPage), e.Arguments);
            }

            Window.Current.Activate();
        }
    }
}
