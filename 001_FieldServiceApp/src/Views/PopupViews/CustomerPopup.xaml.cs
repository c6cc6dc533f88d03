/*
 * Shows one job's customer, caller and site details from a ReadResponse, and offers navigation,
 * email and phone actions. The view is its own binding source, so every property is read through
 * the XAML bindings, and each read looks the named field up in the response again. The close
 * handler hides the popup through the shared RootPageViewModel instance. The location, mail and
 * phone handlers collect the usable values and pass them to the Navigation, Mail and Phone
 * helpers, or show a message when none are usable.
 */
using FFImageLoading.Svg.Forms;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerPopup : ContentView
    {
        /// <summary>
        /// Set once in the constructor; every property and handler below reads its values from this
        /// response.
        /// </summary>
        private readonly ReadResponse _readResponse;
        public CustomerPopup(ReadResponse readResponse)
        {
            InitializeComponent();
            _readResponse = readResponse;
            // Binding to the view itself lets the XAML resolve the properties below directly.
            BindingContext = this;
            // The parameterless overload is called here, before any binding reads a field.
            _readResponse.ReadFieldInformation();
        }

        #region Values

        /// <summary>
        /// Always the same embedded SVG placeholder; nothing from the response is used.
        /// </summary>
        public ImageSource CustomerImage =>
            SvgImageSource.FromResource("FieldServiceApp.Resources.Images.General.no_profile_picture.svg");

        public string CustomerName => _readResponse?.ReadFieldInformation("CustomerName");

        public string CustomerRef => _readResponse?.ReadFieldInformation("CustomerRef");

        public string Longitude => _readResponse?.ReadFieldInformation("Longitude");

        public string Latitude => _readResponse?.ReadFieldInformation("Latitude");

        public string IncidentID => _readResponse?.BusObPublicId;

        /// <summary>
        /// A missing or empty IncidentType falls back to "Service Request"; otherwise the field is
        /// read a second time and returned.
        /// </summary>
        public string IncidentType =>string.IsNullOrEmpty(_readResponse?.ReadFieldInformation("IncidentType")) ? "Service Request"
            : _readResponse?.ReadFieldInformation("IncidentType");

        public string CallerName => _readResponse.ReadFieldInformation("CallerName");

        public string CallerEmail => _readResponse.ReadFieldInformation("CallerEmail");

        public string Cellphone => _readResponse.ReadFieldInformation("Cellphone");

        public string OnSiteName => _readResponse.ReadFieldInformation("OnSiteName");

        public string OnSiteEmail => _readResponse.ReadFieldInformation("OnSiteEmail");

        public string OnSiteTel => _readResponse.ReadFieldInformation("OnSiteTel");

        public string HeadOfficeTel => _readResponse.ReadFieldInformation("HeadOfficeTel");

        public string Address => _readResponse.ReadFieldInformation("Address");

        public string BranchName => _readResponse.ReadFieldInformation("BranchName");

        public string City => _readResponse.ReadFieldInformation("City");

        public string Telephone => _readResponse.ReadFieldInformation("Telephone");

        public string ItemDescription => _readResponse.ReadFieldInformation("ItemDescription");

        public string PLOC => _readResponse.ReadFieldInformation("PLOC");

        public string ServiceTower => _readResponse.ReadFieldInformation("ServiceTower");

        public string PONumber => _readResponse.ReadFieldInformation("PONumber");

        public string Quantity => _readResponse.ReadFieldInformation("Quantity");

        public string SubJobID => _readResponse.ReadFieldInformation("SubJobID");

        public string SubJobIDProjects => _readResponse.ReadFieldInformation("SubJobIDProjects");

        public string ContractType => _readResponse.ReadFieldInformation("ContractType");

        public string CustomerCostCentre => _readResponse.ReadFieldInformation("CustomerCostCentre");

        public string CustomerCode => _readResponse.ReadFieldInformation("CustomerCode");

        /// <summary>
        /// bool.Parse accepts only "true" or "false", ignoring case, so "True" gives "Yes" and an
        /// empty value gives "No" without being parsed.
        /// </summary>
        public string Billable => !string.IsNullOrEmpty(_readResponse.ReadFieldInformation("Billable")) && bool.Parse(_readResponse.ReadFieldInformation("Billable")) ? "Yes" : "No";


        public string CreatedDateTime => _readResponse.ReadFieldInformation("CreatedDateTime");



        public string Stat_DateTimeAssigned => _readResponse.ReadFieldInformation("Stat_DateTimeAssigned");




        #endregion

        /// <summary>
        /// Hides the popup by clearing both the visibility flag and the screen on the shared root
        /// view model.
        /// </summary>
        private void Close_OnClicked(object sender, EventArgs e)
        {
            RootPageViewModel.Instance.PopupVisible = false;
            RootPageViewModel.Instance.PopupScreen = null;
        }

        private async void Location_OnClicked(object sender, EventArgs e)
        {
            // Without a response there is nothing to navigate to, so the tap is ignored silently.
            if (_readResponse == null) return;
            var longitude = _readResponse.ReadFieldInformation("Longitude");
            var latitude = _readResponse.ReadFieldInformation("Latitude");

            // The raw coordinate strings go to Navigation with a placemark built from the Address
            // and City properties.
            await new Navigation(longitude, latitude, new Placemark() { Thoroughfare = Address, Locality = City }).StartNavigation();
        }

        private void Mail_OnClicked(object sender, EventArgs e)
        {
            if (_readResponse == null)
            {
                Display.DisplayMessage("Email Failed!", "Customer details not available", "OK");
                return;
            }

            var email = new List<string>();
            // A value of "0" is treated like an empty field, so it never becomes a recipient.
            if (!string.IsNullOrEmpty(OnSiteEmail) && OnSiteEmail != "0")
            {
                email.Add(OnSiteEmail);
            }
            if (!string.IsNullOrEmpty(CallerEmail) && CallerEmail != "0")
            {
                email.Add(CallerEmail);
            }

            // Reached only when both emails were empty or "0".
            if (!email.Any())
            {
                Display.DisplayMessage("Attention!", "No mail addresses available", "OK");
                return;
            }

            // The subject joins the public id and customer reference, for example "12345 REF9".
            string jobNo = _readResponse.BusObPublicId + " " + CustomerRef;
            // The greeting joins the customer and caller names with a slash, for example "Dear
            // Acme/Jo".
            string message = "Dear " + CustomerName + "/" + CallerName;


            new Mail().SendEmail(email, jobNo, message);
        }

        private void Phone_OnClicked(object sender, EventArgs e)
        {
            if (_readResponse == null) return;

            // Numbers are added in a fixed order: cellphone, on-site, general telephone, then head
            // office.
            var numberList = new List<string>();

            // As with the emails, empty numbers and "0" are skipped.
            if (!string.IsNullOrEmpty(Cellphone) && Cellphone != "0")
            {
                numberList.Add(Cellphone);
            }

            if (!string.IsNullOrEmpty(OnSiteTel) && OnSiteTel != "0")
            {
                numberList.Add(OnSiteTel);
            }
            if (!string.IsNullOrEmpty(Telephone) && Telephone != "0")
            {
                numberList.Add(Telephone);
            }
            if (!string.IsNullOrEmpty(HeadOfficeTel) && HeadOfficeTel != "0")
            {
                numberList.Add(HeadOfficeTel);
            }

            // The message appears only when all four numbers were skipped.
            if (!numberList.Any())
            {
                Display.DisplayMessage("Attention!", "No Phone numbers available", "OK");
                return;
            }

            // Phone receives the whole list in the order it was built.
            new Phone().MakeCall(numberList);
        }
    }
}
