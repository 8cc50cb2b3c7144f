/*
 * Backs the detail page for one Reference: saving it as a favourite, removing it, opening one of
 * its PDF documents or moving to the vehicle page. Saving first downloads remote documents and
 * pictures and rewrites their paths to the local copies. It then stores the whole Reference as
 * BSON bytes through the data service, which lets MainViewModel rebuild it offline. Adding and
 * removing also change the FavoritesViewModel collection resolved from the service locator,
 * keeping it in step with the database. MainViewModel sets Reference, IsFavorite and
 * RefRedirection before navigating here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Plugin.Settings;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Helpers;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.Services;

namespace BELRAVIO.PCL.ViewModel
{
    public class DetailViewModel : ViewModelBase
    {
        private readonly INavigationService nav;
        private readonly ILoggerService logger;
        private readonly IDataService db;
        private readonly IRestApi restApi;
        private RelayCommand<string> _favRefCommand;
        private RelayCommand<string> _unfavRefCommand;
        private RelayCommand<string> _showPdfCommand;
        private RelayCommand showVehiclePickCommand;
        private Favorite _favoriteReference;

        public DetailViewModel(INavigationService nav, ILoggerService log, IDataService favDs, IRestApi restApi)
        {
            this.nav = nav;
            logger = log;
            db = favDs;
            this.restApi = restApi;
        }

        public Reference Reference { get; set; }

        public bool IsFavorite { get; set; }

        public string RefRedirection { get; set; }

        /// <summary>
        /// The code parameter becomes the Favorite's key, and UnfavRefCommand later finds entries
        /// by that same value. Only paths starting with "http" are downloaded, so calling this
        /// again on an already saved Reference skips files that are already local.
        /// </summary>
        public RelayCommand<string> FavRefCommand => _favRefCommand ?? (_favRefCommand = new RelayCommand<string>(async code =>
        {
            try
            {
                var localPath = string.Empty;

                // Documents list
                foreach (var document in this.Reference.DocumentList)
                {
                    if (!document.Path.StartsWith("http"))
                    {
                        continue;
                    }

                    // The Path is overwritten in place, so the serialized Reference points to the
                    // local file.
                    localPath = await FileHelper.DownloadFile(document.Path, "pdf");
                    document.Path = localPath;
                }

                // Pictures list
                var imageListLocalPath = new List<string>();
                foreach (var imagePath in this.Reference.PictureList)
                {
                    var imageLocalPath = imagePath;
                    if (imagePath.StartsWith("http"))
                    {
                        localPath = await FileHelper.DownloadFile(imagePath, "img");
                        imageLocalPath = "file://" + localPath;
                    }

                    imageListLocalPath.Add(imageLocalPath);
                }

                Reference.PictureList = new ObservableCollection<string>(imageListLocalPath);

                // ms.ToArray runs only after the inner using has closed the writer, so the array
                // holds the complete serialized Reference.
                using (var ms = new MemoryStream())
                {
                    using (var writer = new BsonWriter(ms))
                    {
                        var sr = new JsonSerializer();
                        sr.Serialize(writer, Reference);
                    }

                    // Updated is the UTC save time, which MainViewModel.UpdateData compares with
                    // the server's modified date to decide whether to download the favourite
                    // again.
                    _favoriteReference = new Favorite
                    {
                        Code = code,
                        FavRef = ms.ToArray(),
                        Updated = DateTime.UtcNow,
                        ProductDescription = Reference.Product.Description
                    };
                }

                await this.db.UpdateorAddFavoriteReference(_favoriteReference);
                this.IsFavorite = true;

                //Update list if needed
                ServiceLocator.Current.GetInstance<FavoritesViewModel>().FavoriteReferences.Add(Reference);
            }
            catch (Exception e)
            {
                throw e;
            }
        }));

        /// <summary>
        /// Deletes by code, then removes the first Reference with that Code from the shared list.
        /// If no entry matches, First throws and the catch rethrows the exception.
        /// </summary>
        public RelayCommand<string> UnfavRefCommand => _unfavRefCommand ?? (_unfavRefCommand = new RelayCommand<string>(async reference =>
        {
            try
            {
                await this.db.DeleteFavoriteReference(reference);
                this.IsFavorite = false;

                //Update list if needed
                var list = ServiceLocator.Current.GetInstance<FavoritesViewModel>().FavoriteReferences;
                var removeFavorite = list.IndexOf(list.First(x => x.Code == reference));
                list.RemoveAt(removeFavorite);
            }
            catch (Exception e)
            {
                throw e;
            }
        }));

        public RelayCommand<string> ShowPdfCommand => _showPdfCommand ?? (_showPdfCommand = new RelayCommand<string>(async url =>
        {
            // Finds the document whose Path equals the url and takes its Name; with no match the
            // name stays empty.
            var document = Reference.DocumentList.FirstOrDefault(x => x.Path == url)?.Name ?? string.Empty;
            var localPath = string.Empty;
            if (document != string.Empty)
            {
                localPath = await FileHelper.GetFile(document, "pdf");
            }

            // The url is downloaded when no name was found or GetFile returned empty. Either way,
            // navigation gets the path from one of the two calls.
            if (localPath == string.Empty || document == string.Empty)
            {
                localPath = await FileHelper.DownloadFile(url, "pdf");
            }

            nav.NavigateTo(ViewModelLocator.PdfPageKey, localPath);
        }));

        public RelayCommand ShowVehiclePickCommand => showVehiclePickCommand ?? (showVehiclePickCommand = new RelayCommand(() =>
        {
            nav.NavigateTo(ViewModelLocator.VehiclePageKey, Reference);
        }));
    }
}
