/*
 * Runs the view models against the test API server without a device. RecordingNavigation stands in
 * for navigation and records each page key with its parameter. AppFixture points BELRAVIO_API at
 * the server, registers services in SimpleIoc.Default and builds one ViewModelLocator, shared by
 * every test in the class. Before each test the fixture's private folder is selected again and
 * Main.UpdateData("fr") runs. Tests then change saved favorites or lists, call UpdateData again
 * and remove what they added, since later tests read the same database and view models.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BELRAVIO.Droid.Services;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Items;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.Services;
using BELRAVIO.PCL.ViewModel;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Plugin.Connectivity;
using Xunit;

namespace BELRAVIO.Tests
{
    // Records where the view models navigate, in place of the device's navigation.
    public class RecordingNavigation : INavigationService
    {
        /// <summary>
        /// Every read and write takes this lock, as navigation can be recorded from another thread
        /// while Next polls.
        /// </summary>
        readonly List<(string Key, object Parameter)> pages = new List<(string, object)>();

        /// <summary>
        /// Only forward navigation is recorded; the current page is always null and going back does
        /// nothing.
        /// </summary>
        public string CurrentPageKey => null;

        public void GoBack() { }

        public void NavigateTo(string pageKey) => NavigateTo(pageKey, null);

        public void NavigateTo(string pageKey, object parameter)
        {
            lock (pages)
                pages.Add((pageKey, parameter));
        }

        /// <summary>
        /// Counts the entries before running the action, then waits for a new entry with the key
        /// and returns its parameter cast to T. With three entries before, seen is 3 and those
        /// three are skipped, so an earlier visit to the same page cannot answer.
        /// </summary>
        public T Next<T>(string pageKey, Action action)
        {
            int seen;
            lock (pages)
                seen = pages.Count;
            action();
            Wait.Until(() => { lock (pages) return pages.Skip(seen).Any(p => p.Key == pageKey); });
            lock (pages)
                return (T)pages.Skip(seen).First(p => p.Key == pageKey).Parameter;
        }
    }

    // The view models as ViewModelLocator registers them, against the stand-in API server.
    public class AppFixture
    {
        public AppFixture(ApiServer server)
        {
            Folder = Paths.UsePrivateFolder();
            Environment.SetEnvironmentVariable("BELRAVIO_API", server.Url);
            // The factory returns the fixture's own RecordingNavigation, so navigation from the
            // view models is recorded there.
            SimpleIoc.Default.Register<INavigationService>(() => Navigation);
            SimpleIoc.Default.Register<IDialogService, DialogService>();
            SimpleIoc.Default.Register<ILoggerService, LoggerService>();
            SimpleIoc.Default.Register<IStorageService, StorageService>();
            Locator = new ViewModelLocator();
        }

        public string Folder { get; }
        public RecordingNavigation Navigation { get; } = new RecordingNavigation();
        public ViewModelLocator Locator { get; }
        /// <summary>
        /// Resolved through ServiceLocator on each read instead of being stored.
        /// </summary>
        public IDataService Db => ServiceLocator.Current.GetInstance<IDataService>();
    }

    [Collection("server")]
    public class ViewModelTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;
        readonly ViewModelLocator locator;
        readonly IDataService db;

        public ViewModelTests(AppFixture app)
        {
            this.app = app;
            locator = app.Locator;
            db = app.Db;
            // Constructors cannot await, so the update is waited on synchronously.
            Paths.UsePrivateFolder(app.Folder);
            locator.Main.UpdateData("fr").Wait();
        }

        /// <summary>
        /// Runs the show command with the code and returns the parameter given to the next
        /// DetailsPage navigation.
        /// </summary>
        DetailViewModel Open(string code) => app.Navigation.Next<DetailViewModel>("DetailsPage", () => locator.Main.ShowRefCommand.Execute(code));

        static byte[] Bson(Reference reference)
        {
            using var ms = new MemoryStream();
            // The writer is disposed before ToArray, which also works on a closed MemoryStream.
            using (var writer = new BsonWriter(ms))
                new JsonSerializer().Serialize(writer, reference);
            return ms.ToArray();
        }

        /// <summary>
        /// One category with one feature named "Dents" and no Value, plus empty document, picture
        /// and kit lists.
        /// </summary>
        static Reference Saved(string code, string description) => new Reference
        {
            Code = code,
            Product = new Product { Description = description },
            CategoryList = new() { new Category { FeatureList = new() { new Feature { Name = "Dents" } } } },
            DocumentList = new(), PictureList = new(), KitList = new()
        };

        [Fact]
        public async Task UpdateDataSyncsReferencesRedirectionsAndChangedFavorites()
        {
            var main = locator.Main;
            Assert.Equal(new[] { "CA1234", "RL500", "KT100", "CA2000" }, main.ReferenceList);
            Assert.Equal(main.ReferenceList, (await db.GetReferenceList()).Select(x => x.Code).Take(4));
            Assert.Equal("CA1234", main.Redirections.Single(x => x.Other_Code == "XY-998").Code);

            // Nothing newer on the server: the local list is read.
            await db.InsertReferenceList(new List<ReferenceList> { new ReferenceList { Code = "LOCAL1" } });
            // Updated set to DateTime.MinValue makes the saved copy older than the server's, so
            // UpdateData replaces it and sets a recent Updated.
            await db.UpdateorAddFavoriteReference(new Favorite { Code = "RL500", FavRef = Bson(Saved("RL500", "ancien")), Updated = DateTime.MinValue });
            await main.UpdateData("fr");

            Assert.Contains("LOCAL1", main.ReferenceList);
            Assert.Equal("Galet enrouleur", locator.Favorites.FavoriteReferences.Single(x => x.Code == "RL500").Product.Description);
            Assert.True((await db.GetFavoriteReference()).Single(x => x.Code == "RL500").Updated > DateTime.UtcNow.AddMinutes(-5));
            await db.DeleteFavoriteReference("RL500");
            await db.DeleteReferenceList();
        }

        [Fact]
        public async Task SavedCopyOpensAsFavoriteWithFeaturesWithoutValueAsEmpty()
        {
            // Updated set to DateTime.MaxValue keeps the saved copy newer than the server's, so it
            // is opened as is.
            await db.UpdateorAddFavoriteReference(new Favorite { Code = "KT100", FavRef = Bson(Saved("KT100", "copie locale")), Updated = DateTime.MaxValue });
            await locator.Main.UpdateData("fr");
            var saved = Open("KT100");
            Assert.True(saved.IsFavorite);
            Assert.Equal("copie locale", saved.Reference.Product.Description);
            // A feature saved without Value opens with an empty string.
            Assert.Equal(string.Empty, saved.Reference.CategoryList.Single().FeatureList.Single().Value);
            await db.DeleteFavoriteReference("KT100");
            // Clears the in-memory favorites too, so later tests do not see KT100.
            locator.Favorites.FavoriteReferences.Clear();
        }

        [Fact]
        public async Task OfflineStartReadsTheSavedListRedirectionsAndFavorites()
        {
            await db.UpdateorAddFavoriteReference(new Favorite { Code = "KT100", FavRef = Bson(Saved("KT100", "copie locale")), Updated = DateTime.MaxValue });
            var main = locator.Main;
            // Emptied so the assertions show the lists were read again offline.
            main.ReferenceList = null;
            main.Redirections = null;
            // The cast exposes IsConnected; finally puts it back even if UpdateData throws.
            var connectivity = (ConnectivityImplementation)CrossConnectivity.Current;
            connectivity.IsConnected = false;
            try { await main.UpdateData("fr"); }
            finally { connectivity.IsConnected = true; }

            Assert.Contains("CA1234", main.ReferenceList);
            Assert.Equal("CA1234", main.Redirections.Single(x => x.Other_Code == "XY-998").Code);
            // Single holds only while other tests remove their own favorites.
            Assert.Equal("copie locale", locator.Favorites.FavoriteReferences.Single().Product.Description);
            await db.DeleteFavoriteReference("KT100");
            locator.Favorites.FavoriteReferences.Clear();
        }

        [Fact]
        public async Task NoticePdfTheServerLacksGivesAnEmptyPath()
        {
            locator.Notices.Args = new NoticeNavigationArg { KType = "1001", Lang = "fr", Notices = new List<NoticeItem>() };
            // A notice id the server lacks yields an empty path.
            Assert.Equal(string.Empty, await locator.Notices.GetPDF(999));
        }
    }
}
