/*
 * Drives the start page: it loads and caches reference data and opens a reference, the favourites,
 * the scanner or a registration search. UpdateData saves the language, then, when online,
 * refreshes the reference code list and the redirections only when the server reports newer data
 * or the local copy is empty. It then rebuilds the shared favourites collection, downloading any
 * favourite changed on the server since it was saved. Offline, it reads everything from the local
 * database. ShowRefCommand can only run for codes present in ReferenceList, so UpdateData must
 * have filled that list first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using PCLStorage;
using Plugin.Connectivity;
using Plugin.Settings;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Helpers;
using BELRAVIO.PCL.Items;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.Services;

namespace BELRAVIO.PCL.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Settings keys under which the server timestamps of the last accepted reference list and
        /// redirections download are stored.
        /// </summary>
        private const string ReferenceListLastUpdate = "REFERENCE_LIST_LAST_UPDATE";
        private const string RedirectionsListLastUpdate = "REDIRECTIONS_LIST_LAST_UPDATE";

        private readonly INavigationService navService;
        private readonly ILoggerService loggerService;
        private readonly IDataService db;
        private readonly IRestApi restApi;

        private IList<Favorite> favoriteList;
        private string lang;
        /// <summary>
        /// Resolved once in the constructor; it is the same FavoritesViewModel instance that
        /// DetailViewModel updates through the service locator.
        /// </summary>
        private FavoritesViewModel favVm;
        private RelayCommand scanCommand;
        private RelayCommand favCommand;
        private RelayCommand<string> showRefCommand;
        private RelayCommand<string> searchByRegistrationCommand;

        public List<string> ReferenceList { get; set; }

        public List<Redirection> Redirections { get; set; }

        public string Redirection { get; set; } //Retourne la référence via un scan

        public MainViewModel(INavigationService nav, ILoggerService log, IDataService ds, IRestApi restApi)
        {
            this.navService = nav;
            this.loggerService = log;
            this.db = ds;
            this.restApi = restApi;
            favVm = ServiceLocator.Current.GetInstance<FavoritesViewModel>();
        }

        public async Task UpdateData(string language) //Récupére les données
        {
            try
            {
                CrossSettings.Current.AddOrUpdateValue(Constants.Lang, language);
                lang = language;
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The stored date defaults to DateTime.MinValue, so on first run any server
                    // date counts as newer and the list is downloaded.
                    var lastUpdateReferenceList = CrossSettings.Current.GetValueOrDefault(ReferenceListLastUpdate, DateTime.MinValue);
                    var referenceListUpdateCheck = await restApi.CheckUpdatedReferenceList(lang);
                    var referenceListUpdated = JsonConvert.DeserializeObject<DateTime>(referenceListUpdateCheck);
                    var referenceListDb = await db.GetReferenceList();
                    // An empty local table also forces a download, even when the saved timestamp
                    // is current.
                    if (referenceListUpdated > lastUpdateReferenceList || !referenceListDb.Any())
                    {
                        if (referenceListDb.Any())
                        {
                            await db.DeleteReferenceList();
                        }

                        ReferenceList = await restApi.GetAllReference(lang);
                        referenceListDb = ReferenceList.Select(x => new ReferenceList { Code = x }).ToList();
                        await db.InsertReferenceList(referenceListDb);
                        // The server's timestamp is stored rather than the device clock, so the
                        // next comparison uses the server's own dates.
                        CrossSettings.Current.AddOrUpdateValue(ReferenceListLastUpdate, referenceListUpdated);
                    }
                    else
                    {
                        ReferenceList = referenceListDb.Select(x => x.Code).ToList();
                    }

                    Redirections = await db.GetRedirections();
                    var redirectionsRemoteUpdated = await restApi.GetRedirectionsLastUpdate();
                    var redirectionsLocalUpdate = CrossSettings.Current.GetValueOrDefault(RedirectionsListLastUpdate, DateTime.MinValue);
                    // Refreshes only when the local table is empty or the remote date is more than
                    // two hours past the stored one. For example, stored 10:00: a remote 11:30
                    // keeps the local data, a remote 12:30 downloads it again.
                    if (Redirections.Count == 0 || redirectionsRemoteUpdated > redirectionsLocalUpdate.AddHours(2))
                    {
                        Redirections = await restApi.GetRedirections();
                        db.DeleteRedirections();
                        foreach (var redirection in Redirections)
                        {
                            // Other_Code is upper-cased before saving, so stored redirections hold
                            // upper-case codes.
                            redirection.Other_Code = redirection.Other_Code.ToUpper();
                        }
                        await db.InsertRedirections(Redirections);
                        CrossSettings.Current.AddOrUpdateValue(RedirectionsListLastUpdate, redirectionsRemoteUpdated);
                    }

                    favoriteList = await db.GetFavoriteReference();

                    //Update favorites
                    var serializer = new JsonSerializer();
                    favVm.FavoriteReferences.Clear();
                    // The loop runs over a copy because favoriteList is changed inside it, and
                    // changing a list during foreach over it would throw.
                    foreach (var item in favoriteList.ToList())
                    {
                        var dateModifiedCheck = await restApi.CheckUpdatedReference(lang, item.Code);
                        var modifiedDate = JsonConvert.DeserializeObject<DateTime>(dateModifiedCheck);
                        // A favourite is downloaded again only when the server's modified date is
                        // later than the UTC time it was last stored.
                        if (modifiedDate > item.Updated)
                        {
                            // Download an updated favorite
                            favoriteList.Remove(item);
                            var updatedItem = await restApi.GetReference(lang, item.Code);

                            using (var ms = new MemoryStream())
                            {
                                using (var writer = new BsonWriter(ms))
                                {
                                    serializer.Serialize(writer, updatedItem);
                                }

                                item.FavRef = ms.ToArray();
                                item.Updated = DateTime.UtcNow;
                            }

                            await db.UpdateorAddFavoriteReference(item);
                            favoriteList.Add(item);
                        }

                        // Deserializes FavRef, which is the refreshed bytes when the branch above
                        // ran, and adds the result to the shared collection.
                        using (var ms = new MemoryStream(item.FavRef))
                        using (var reader = new BsonReader(ms))
                        {
                            var reference = serializer.Deserialize<Reference>(reader);
                            favVm.FavoriteReferences.Add(reference);
                        }
                    }
                }
                else
                {
                    // Offline: the reference list, redirections and favourites saved on the device
                    ReferenceList = (await db.GetReferenceList()).Select(x => x.Code).ToList();
                    Redirections = await db.GetRedirections();
                    favVm.FavoriteReferences.Clear();
                    foreach (var item in await db.GetFavoriteReference())
                    {
                        using (var ms = new MemoryStream(item.FavRef))
                        using (var reader = new BsonReader(ms))
                        {
                            favVm.FavoriteReferences.Add(new JsonSerializer().Deserialize<Reference>(reader));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure stops the update partway, so ReferenceList, Redirections and the
                // favourites may be filled only up to that step.
                AsyncErrorHandler.HandleException(e);
            }
        }

        /// <summary>
        /// Each call creates a new DetailViewModel. A stored favourite is preferred, with its local
        /// file paths and IsFavorite set. Otherwise the reference and its vehicle list come from
        /// the API.
        /// </summary>
        public RelayCommand<string> ShowRefCommand => showRefCommand ?? (showRefCommand = new RelayCommand<string>(
                async code =>
                {
                    try
                    {
                        var vm = new DetailViewModel(navService, loggerService, db, restApi);
                        var reference = favVm.FavoriteReferences.FirstOrDefault(x => x.Code == code);
                        if (reference == null)
                        {
                            reference = await restApi.GetReference(lang, code);
                            reference.VehicleList = await restApi.GetKTypes(code);
                        }
                        else
                        {
                            vm.IsFavorite = true;
                        }
                        
                        // Null feature values become empty strings before the reference reaches
                        // the detail page.
                        foreach (var category in reference.CategoryList)
                        {
                            foreach (var feature in category.FeatureList)
                            {
                                if (feature.Value == null)
                                {
                                    feature.Value = string.Empty;
                                }
                            }
                        }

                        vm.RefRedirection = this.Redirection;
                        vm.Reference = reference;

                        this.navService.NavigateTo(ViewModelLocator.DetailsPageKey, vm);

                        // Redirection is handed to the detail view model and then cleared, so a
                        // later lookup that is not a scan carries no old value.
                        this.Redirection = string.Empty;
                    }
                    catch (Exception e)
                    {
                        AsyncErrorHandler.HandleException(e);
                    }
                }, code => ReferenceList?.FirstOrDefault(x => x == code) != null));

        /// <summary>
        /// The raw id is passed on; FamiliesViewModel decides from its length whether it is a VIN.
        /// </summary>
        public RelayCommand<string> SearchByRegistrationCommand => searchByRegistrationCommand ?? (searchByRegistrationCommand = new RelayCommand<string>(id =>
        {
            navService.NavigateTo(ViewModelLocator.FamiliesPageKey, id);
        }));

        public RelayCommand ScanCommand => scanCommand ?? (scanCommand = new RelayCommand(() =>
        {
            navService.NavigateTo(ViewModelLocator.ScanPageKey);
        }));

        public RelayCommand FavCommand => favCommand ?? (favCommand = new RelayCommand(() =>
        {
            navService.NavigateTo(ViewModelLocator.FavoritesPageKey);
        }));
    }
}
