/*
 * Turns a registration number or VIN into a grouped product list, then opens the chosen product.
 * GetDataCommand fetches the families from the REST API in the saved language. It flattens them
 * into one list: a header item per family, followed by that family's products. ShowFamilyCommand
 * maps a row index in that flat list back to the product in the fetched data. It attaches the
 * searched id and navigates, so GetDataCommand must have succeeded first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flurry.Analytics.Portable;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Plugin.Settings;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Helpers;
using BELRAVIO.PCL.Items;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.Services;

namespace BELRAVIO.PCL.ViewModel
{
    public class FamiliesViewModel : ViewModelBase
    {
        private readonly INavigationService nav;
        private readonly ILoggerService logger;
        private readonly IRestApi restApi;
        private RelayCommand<int> showFamilyCommand;
        private RelayCommand<string> getDataCommand;
        private List<Family> familiesData;
        private List<FamilyItem> families;
        private string registration;

        public FamiliesViewModel(INavigationService nav, ILoggerService log, IRestApi restApi)
        {
            this.nav = nav;
            logger = log;
            this.restApi = restApi;
        }

        public List<FamilyItem> Families
        {
            get => families;
            set => Set(ref families, value);
        }

        public RelayCommand<int> ShowFamilyCommand => showFamilyCommand ?? (showFamilyCommand = new RelayCommand<int>(index =>
        {
            // The index refers to the flattened list with its header rows. A header whose code
            // matches no product code makes First throw.
            var product = families[index];
            var productToSend = familiesData.SelectMany(x => x.Products).First(x => x.ProductCode == product.Code);
            productToSend.Registration = registration;

            nav.NavigateTo(ViewModelLocator.ProductsPageKey, productToSend);
        }));

        public RelayCommand<string> GetDataCommand => getDataCommand ?? (getDataCommand = new RelayCommand<string>(async id =>
        {
            try
            {
                registration = id;

                //Get families
                var lang = CrossSettings.Current.GetValueOrDefault(Constants.Lang, "fr");
                // Only the length decides the type: exactly 17 characters is treated as a VIN,
                // anything else as a registration.
                var codeType = id.Length == 17 ? Constants.VIN : Constants.Registration;

                familiesData = await restApi.GetReferencesFromRegistrationOrVIN(lang, codeType, id);

                AnalyticsApi.LogEvent(Constants.FlurryFNASearchRegistration);

                var familiesTemp = new List<FamilyItem>();

                // For example, one family with two products gives three items: the family header,
                // then both products.
                foreach (var family in familiesData)
                {
                    familiesTemp.Add(new FamilyItem { Code = family.FamilyCode, Label = family.FamilyDesc, IsHeader = true });
                    foreach (var familyProduct in family.Products)
                    {
                        familiesTemp.Add(new FamilyItem { Code = familyProduct.ProductCode, Label = familyProduct.ProductDesc });
                    }
                }
                
                Families = new List<FamilyItem>(familiesTemp);
            }
            catch (Exception exception)
            {
                // On failure Families keeps its previous value, while registration already holds
                // the new id.
                AsyncErrorHandler.HandleException(exception);
            }
        }));
    }
}
