/*
 * Exercises the PCL DataService and FileHelper through the Android StorageService, so the database
 * and saved files land in the folder that Paths.UsePrivateFolder returns. xUnit builds a new class
 * instance for each test, which runs both field initializers again. db is declared after folder,
 * so its initializer runs once the folder has been chosen. Each test writes through the service,
 * reads back, and checks counts, narrowing and what a miss returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BELRAVIO.Droid.Services;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Helpers;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.Services;
using Xunit;

namespace BELRAVIO.Tests
{
    // The local data store on a real SQLite file in the app's private folder, as the app opens it.
    public class DataStoreTests
    {
        readonly string folder = Paths.UsePrivateFolder();
        readonly DataService db = new DataService(new ConnexionService(new StorageService()));

        static Ktype Vehicle(string ktype, string brand, string model, string type) =>
            new Ktype { KType = ktype, Marque = brand, Modele = model, Type = type };

        [Fact]
        public async Task FavoritesAreAddedUpdatedInPlaceAndDeletedByCode()
        {
            // The file exists before any write, so constructing the service already created the
            // database.
            Assert.True(File.Exists(Path.Combine(folder, "belravio.sqlite")));
            var favorite = new Favorite { Code = "CA1234", FavRef = new byte[] { 1 }, ProductDescription = "Kit" };
            await db.UpdateorAddFavoriteReference(favorite);
            await db.UpdateorAddFavoriteReference(new Favorite { Code = "RL500", FavRef = new byte[] { 2 } });

            favorite.ProductDescription = "Kit de distribution";
            // Saving again with the same Code updates that row: the count stays 2 and the new
            // description is read back.
            await db.UpdateorAddFavoriteReference(favorite);
            var saved = await db.GetFavoriteReference();
            Assert.Equal(2, saved.Count);
            Assert.Equal("Kit de distribution", saved.Single(x => x.Code == "CA1234").ProductDescription);

            // Delete returns the number of rows removed (1 here), leaving only RL500.
            Assert.Equal(1, await db.DeleteFavoriteReference("CA1234"));
            Assert.Equal("RL500", (await db.GetFavoriteReference()).Single().Code);
        }

        [Fact]
        public async Task ReferenceListIsInsertedReadAndDeleted()
        {
            await db.InsertReferenceList(new List<ReferenceList> { new ReferenceList { Code = "CA1234" }, new ReferenceList { Code = "RL500" } });
            // The codes are compared unsorted, so they must come back in insertion order.
            Assert.Equal(new[] { "CA1234", "RL500" }, (await db.GetReferenceList()).Select(x => x.Code));

            await db.DeleteReferenceList();
            Assert.Empty(await db.GetReferenceList());
        }

        [Fact]
        public async Task KTypeReferentialNarrowsByBrandModelAndType()
        {
            // Needs a store with no KTypes yet. In the insert below, KTypes 2 and 3 share brand,
            // model and type.
            Assert.False(await db.ReferentialKTypesExists());
            await db.InsertKTypes(new List<Ktype>
            {
                Vehicle("1", "RENAULT", "CLIO II", "1.2"), Vehicle("2", "RENAULT", "CLIO III", "1.5 dCi"),
                Vehicle("3", "RENAULT", "CLIO III", "1.5 dCi"), Vehicle("4", "PEUGEOT", "206", "1.4")
            });

            Assert.True(await db.ReferentialKTypesExists());
            // Brands and models are sorted before comparing, because the store's order is not part
            // of the check.
            Assert.Equal(new[] { "PEUGEOT", "RENAULT" }, (await db.GetVehicleBrands()).OrderBy(x => x));
            Assert.Equal(new[] { "CLIO II", "CLIO III" }, (await db.GetVehicleModels("RENAULT")).OrderBy(x => x));
            // Two rows carry 1.5 dCi for CLIO III, yet the type comes back once.
            Assert.Equal(new[] { "1.5 dCi" }, await db.GetVehicleTypes("RENAULT", "CLIO III"));
            // Both KTypes 2 and 3 match the full brand, model and type triple, and both are
            // returned.
            Assert.Equal(new[] { "2", "3" }, (await db.GetKtypesByBrandAndModelAndType("RENAULT", "CLIO III", "1.5 dCi")).Select(x => x.KType));
        }

        [Fact]
        public async Task OfflineManualsAreFoundByLanguageReferenceAndVehicle()
        {
            await db.InsertManualForOffline(new Manual { Lang = "fr", ReferenceCode = "CA1234", KType = "1001", ManualsBlobbed = "[1]" });

            Assert.Equal("[1]", (await db.GetManualsForOffline("fr", "CA1234", "1001")).ManualsBlobbed);
            // Language and KType are both part of the lookup: changing either one gives null.
            Assert.Null(await db.GetManualsForOffline("en", "CA1234", "1001"));
            Assert.Null(await db.GetManualsForOffline("fr", "CA1234", "1002"));
        }

        [Fact]
        public async Task RedirectionsAreInsertedReadAndDeleted()
        {
            await db.InsertRedirections(new List<Redirection> { new Redirection { Code = "CA1234", Other_Code = "XY-998", Brand = "OTHER" } });
            Assert.Equal("CA1234", (await db.GetRedirections()).Single(x => x.Other_Code == "XY-998").Code);

            // DeleteRedirections is synchronous and returns the rows removed.
            Assert.Equal(1, db.DeleteRedirections());
            Assert.Empty(await db.GetRedirections());
        }

        [Fact]
        public async Task SavedFileIsFoundAgainAndMissingOneIsEmpty()
        {
            var path = await FileHelper.SaveToFile(new byte[] { 1, 2, 3 }, "pdf", "guide.pdf");

            // The file goes under a subfolder, named by the second argument, inside the private
            // folder. A name not saved there gives an empty string, not null.
            Assert.Equal(Path.Combine(folder, "pdf", "guide.pdf"), path);
            Assert.Equal(path, await FileHelper.GetFile("guide.pdf", "pdf"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
            Assert.Equal(string.Empty, await FileHelper.GetFile("other.pdf", "pdf"));
        }

        /// <summary>
        /// 199803 splits into year 1998 and month 03, shown as 03/1998. Both 0 and the five-digit
        /// 19980 show as empty, for the start date and the end date alike.
        /// </summary>
        [Theory]
        [InlineData(199803, "03/1998")]
        [InlineData(0, "")]
        [InlineData(19980, "")]
        public void ProductionDatesShowAsMonthAndYear(int yyyymm, string shown)
        {
            var vehicle = new Ktype { Ctr_Debut = yyyymm, Ctr_Fin = yyyymm };
            Assert.Equal(shown, vehicle.CtrDebutFormatted);
            Assert.Equal(shown, vehicle.CtrFinFormatted);
        }
    }
}
