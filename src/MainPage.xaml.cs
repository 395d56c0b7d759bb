using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Newtonsoft.Json.Linq;
using Windows.Data.Json;

namespace TelemetryMobileService
{
    public sealed partial class MainPage : Page
    {
        /// <summary>
        /// Stays null until the first refresh finishes; inserts and updates before then have no
        /// list to add to or remove from.
        /// </summary>
        private MobileServiceCollection<Telemetry, Telemetry> telemetryItems;
        private IMobileServiceTable<Telemetry> telemetryTable = App.MobileService.GetTable<Telemetry>();

        public MainPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Inserts a new telemetryItem the mobile backend.
        /// </summary>
        /// <param name="telemetryItem">
        /// A Telemetry item containing the sensor and value parts
        /// </param>
        private async System.Threading.Tasks.Task InsertTelemetryItem(Telemetry telemetryItem)
        {
            try
            {
                await telemetryTable.InsertAsync(telemetryItem);
                telemetryItems.Add(telemetryItem);
            }
            catch (Exception e)
            {
                await new MessageDialog(e.Message, "Error saving item").ShowAsync();
            }
        }

        /// <summary>
        /// Refresh the list of Telemetry items in the mobile backend.
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task RefreshTelemetryItems()
        {
            try
            {
                // Only readings not yet complete are fetched; ticking one sets Complete, which is
                // why it is also dropped from the list locally.
                telemetryItems = await telemetryTable
                    .Where(telemetryItem => telemetryItem.Complete == false)
                    .ToCollectionAsync();
            } 
            catch (Exception e)
            {
                await new MessageDialog(e.Message, "Error loading items").ShowAsync();
            }
            //End catch (Exception e)

            ListItems.ItemsSource = telemetryItems;
            // Save starts disabled in the page markup and is enabled only here, once a load has
            // succeeded, so nothing can be inserted before the list exists.
            this.ButtonSave.IsEnabled = telemetryItems != null;
        }

        /// <summary>
        /// Updates an existing Telemetry item in the mobile backend.
        /// </summary>
        /// <param name="item">
        /// A Telemetry item containing the ID of the element that must be updated.
        /// </param>
        private async System.Threading.Tasks.Task UpdateCheckedTelemetryItem(Telemetry item)
        {
            // The server is updated before the item leaves the list; if the call fails, the error
            // is shown and the item stays shown.
            try
            {
                await telemetryTable.UpdateAsync(item);
                telemetryItems.Remove(item);
                ListItems.Focus(Windows.UI.Xaml.FocusState.Programmatic);
            }
            catch (Exception e)
            {
                await new MessageDialog(e.Message, "Error updating item").ShowAsync();
            }
        }

        /// <summary>
        /// Handles the event triggered by the click on the refresh button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Disable the refresh button while waiting and enable it once finished.
            ButtonRefresh.IsEnabled = false;
            await RefreshTelemetryItems();
            ButtonRefresh.IsEnabled = true;
        }

        private string Normalise (string name)
        {
            string strRet = "";
            // Empty input returns an empty name; a null string would pass this check and fail on
            // Substring.
            if (name != "")
            {
                // Example: "tEMP" gives "emp" here and "Temp" below. A single character gives an
                // empty rest, so "x" becomes "X".
                strRet = name.Substring(1).ToLower();
                strRet = name.ToUpper()[0] + strRet;
            }

            return strRet;
        }

        /// <summary>
        /// Handles the event triggered by the click on the save button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Empty or non-numeric text, or a value outside the int range, is no whole number, so
            // nothing is inserted then.
            int value;
            if (!int.TryParse(ValueInput.Text, out value))
            {
                return;
            }
            var telemetryItem = new Telemetry { Sensor = Normalise(SensorInput.Text), Value = value };
            await InsertTelemetryItem(telemetryItem);
        }

        private async void CheckBoxComplete_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // The row's data context is the Telemetry it displays; the TwoWay binding has already
            // set Complete before this runs.
            Telemetry item = cb.DataContext as Telemetry;
            await UpdateCheckedTelemetryItem(item);
        }

        /// <summary>
        /// Handles the event triggered before the app is displayed 
        /// </summary>
        /// <param name="e"></param>
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            // Refreshes the list, which loads the items on launch
            await RefreshTelemetryItems();
        }
    }


}
