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
using Xunit;

namespace BELRAVIO.Tests
{
    // Records where the view models navigate, in place of the device's navigation.
    public class RecordingNavigation : INavigationService
    {
        readonly List<(string Key, object Parameter)> pages = new List<(string, object)>();

        public string CurrentPageKey => null;

        public void GoBack() { }

        public void NavigateTo(string pageKey) => NavigateTo(pageKey, null);

        public void NavigateTo(string pageKey, object parameter)
        {
            lock (pages)
                pages.Add((pageKey, parameter));
        }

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
            SimpleIoc.Default.Register<INavigationService>(() => Navigation);
            SimpleIoc.Default.Register<IDialogService, DialogService>();
            SimpleIoc.Default.Register<ILoggerService, LoggerService>();
            SimpleIoc.Default.Register<IStorageService, StorageService>();
            Locator = new ViewModelLocator();
        }

        public string Folder { get; }
        public RecordingNavigation Navigation { get; } = new RecordingNavigation();
        public ViewModelLocator Locator { get; }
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
            Paths.UsePrivateFolder(app.Folder);
            locator.Main.UpdateData("fr").Wait();
        }

        DetailViewModel Open(string code) => app.Navigation.Next<DetailViewModel>("DetailsPage", () => locator.Main.ShowRefCommand.Execute(code));

        static byte[] Bson(Reference reference)
        {
            using var ms = new MemoryStream();
            using (var writer = new BsonWriter(ms))
                new JsonSerializer().Serialize(writer, reference);
            return ms.ToArray();
        }

        static Reference Saved(string code, string description) => new Reference
        {
            Code = code,
            Product = new Product { Description = description },
            CategoryList = new(), DocumentList = new(), PictureList = new(), KitList = new()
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
            await db.UpdateorAddFavoriteReference(new Favorite { Code = "RL500", FavRef = Bson(Saved("RL500", "ancien")), Updated = DateTime.MinValue });
            await main.UpdateData("fr");

            Assert.Contains("LOCAL1", main.ReferenceList);
            Assert.Equal("Galet enrouleur", locator.Favorites.FavoriteReferences.Single(x => x.Code == "RL500").Product.Description);
            Assert.True((await db.GetFavoriteReference()).Single(x => x.Code == "RL500").Updated > DateTime.UtcNow.AddMinutes(-5));
            await db.DeleteFavoriteReference("RL500");
            await db.DeleteReferenceList();
        }

        [Fact]
        public async Task ShowRefOpensListedCodesFromServerOrSavedCopy()
        {
            Assert.False(locator.Main.ShowRefCommand.CanExecute("NOPE"));
            var detail = Open("CA1234");
            Assert.Equal("Kit de distribution", detail.Reference.Product.Description);
            Assert.Equal(new[] { "1001", "1002", "1004" }, detail.Reference.VehicleList.Select(x => x.KType));
            Assert.All(detail.Reference.CategoryList.SelectMany(x => x.FeatureList), f => Assert.NotNull(f.Value));
            Assert.False(detail.IsFavorite);

            await db.UpdateorAddFavoriteReference(new Favorite { Code = "KT100", FavRef = Bson(Saved("KT100", "copie locale")), Updated = DateTime.MaxValue });
            await locator.Main.UpdateData("fr");
            var saved = Open("KT100");
            Assert.True(saved.IsFavorite);
            Assert.Equal("copie locale", saved.Reference.Product.Description);
            await db.DeleteFavoriteReference("KT100");
            locator.Favorites.FavoriteReferences.Clear();
        }

        [Theory]
        [InlineData("AB-123-CD", "Distribution|Kit de distribution|Galet tendeur", "CA1234")]
        [InlineData("VF1BB05CF12345678", "Distribution|Kit de distribution", "CA1234|CA2000")]
        public void PlateOrVinListsFamiliesThenProductReferences(string id, string rows, string references)
        {
            var families = locator.Families;
            families.Families = null;
            families.GetDataCommand.Execute(id);
            Wait.Until(() => families.Families != null);
            Assert.Equal(rows, string.Join("|", families.Families.Select(x => x.Label)));
            Assert.True(families.Families[0].IsHeader);

            var product = app.Navigation.Next<SimpleProduct>("ProductsPage", () => families.ShowFamilyCommand.Execute(1));
            locator.Products.GetData(product);
            Assert.Equal(id, locator.Products.Registration);
            Assert.Equal("Kit de distribution|" + references, string.Join("|", locator.Products.Products.Select(x => x.Label)));
            Assert.True(locator.Products.Products[0].IsHeader);
        }

        [Fact]
        public async Task VehiclePickNarrowsToNoticesOrNone()
        {
            var vehicle = locator.Vehicle;
            vehicle.Init(Open("CA1234").Reference);
            Assert.Equal(new[] { "--", "PEUGEOT", "RENAULT" }, vehicle.Brands);
            vehicle.BrandSelected.Execute("RENAULT");
            Assert.Equal(new[] { "--", "CLIO II", "CLIO III" }, vehicle.Models);
            vehicle.ModelSelected.Execute("CLIO II");
            Assert.Equal(new[] { "--", "1.2" }, vehicle.Types);
            vehicle.TypeSelected.Execute("1.2");
            Assert.Equal("1001", vehicle.KTypes.Single().KType);

            Assert.True(await vehicle.CheckAndGetNotices(0));
            var args = app.Navigation.Next<NoticeNavigationArg>("NoticesPage", () => vehicle.ShowNoticesCommand.Execute(0));
            Assert.Equal(("1001", "fr"), (args.KType, args.Lang));
            Assert.Equal("Courroie de distribution|Dépose|Repose", string.Join("|", args.Notices.Select(x => x.Label)));
            Assert.Equal(new[] { true, false, false }, args.Notices.Select(x => x.IsHeader));

            vehicle.Init(Open("RL500").Reference);
            vehicle.BrandSelected.Execute("RENAULT");
            vehicle.ModelSelected.Execute("CLIO III");
            vehicle.TypeSelected.Execute("1.5 dCi");
            Assert.False(await vehicle.CheckAndGetNotices(0));
        }

        [Fact]
        public async Task NoticePdfIsWrittenAndShown()
        {
            var notices = locator.Notices;
            notices.Args = new NoticeNavigationArg { KType = "1001", Lang = "fr", Notices = new List<NoticeItem>() };
            var path = await notices.GetPDF(501);
            Assert.Equal(Path.Combine(app.Folder, "pdf", "manual-501.pdf"), path);
            Assert.StartsWith("%PDF", File.ReadAllText(path));
            Assert.Equal(string.Empty, await notices.GetPDF(999));
            Assert.Equal(path, app.Navigation.Next<string>("PdfPage", () => notices.ShowNoticeCommand.Execute(path)));
        }

        [Fact]
        public async Task FavoriteIsSavedWithLocalFilesThenUnsaved()
        {
            var detail = Open("CA1234");
            var guide = detail.Reference.DocumentList[0].Path;
            var downloaded = app.Navigation.Next<string>("PdfPage", () => detail.ShowPdfCommand.Execute(guide));
            Assert.Equal(Path.Combine(app.Folder, "pdf", "CA1234-guide.pdf"), downloaded);

            detail.FavRefCommand.Execute("CA1234");
            Wait.Until(() => db.GetFavoriteReference().Result.Any(x => x.Code == "CA1234"));
            Assert.True(detail.IsFavorite);
            Assert.Contains(detail.Reference, locator.Favorites.FavoriteReferences);
            Assert.All(detail.Reference.DocumentList.Where(d => d.Mime != "3d"), d => Assert.True(File.Exists(d.Path)));
            Assert.Equal("file://" + Path.Combine(app.Folder, "img", "CA1234.png"), detail.Reference.PictureList.Single());
            var local = detail.Reference.DocumentList[1].Path;
            Assert.Equal(local, app.Navigation.Next<string>("PdfPage", () => detail.ShowPdfCommand.Execute(local)));

            detail.UnfavRefCommand.Execute("CA1234");
            Wait.Until(() => !detail.IsFavorite);
            Assert.DoesNotContain(locator.Favorites.FavoriteReferences, x => x.Code == "CA1234");
            Assert.DoesNotContain(await db.GetFavoriteReference(), x => x.Code == "CA1234");
        }

        [Fact]
        public async Task FavoriteIsDeletedFromTheList()
        {
            var detail = Open("RL500");
            detail.FavRefCommand.Execute("RL500");
            Wait.Until(() => locator.Favorites.FavoriteReferences.Any(x => x.Code == "RL500"));

            locator.Favorites.DeleteFavCommand.Execute(detail.Reference);
            Wait.Until(() => !locator.Favorites.FavoriteReferences.Contains(detail.Reference));
            Assert.DoesNotContain(await db.GetFavoriteReference(), x => x.Code == "RL500");
        }
    }
}
