/*
 * Local SQLite store for favorites, cached reference lists, vehicle types, offline manuals and
 * redirections. Both connections come from IConnexionService. The constructor creates every table
 * on the synchronous connection before any query can run. Every other method uses the async
 * connection except DeleteRedirections, and write methods return the row count that sqlite-net
 * reports.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BELRAVIO.PCL.Models;
using SQLite;
using BELRAVIO.PCL.Services;
using System.Linq;

namespace BELRAVIO.PCL.DataAccess
{
    public class DataService : IDataService
    {
        private SQLiteAsyncConnection db;
        private SQLiteConnection _connectionSync;
        /// <summary>
        /// This lock is per instance, so it only serializes Initialize calls on the same
        /// DataService, and the async methods never take it.
        /// </summary>
        private object locker = new object();

        public DataService(IConnexionService conn)
        {
            db = conn._connection;
            _connectionSync = conn._connectionSync;
            // The tables must exist before any query below runs, and CreateTable leaves an
            // existing table and its rows in place.
            Initialize();
        }

        #region Init Tables To Local Data Base

        public void Initialize()
        {
            lock (locker)
            {
                _connectionSync.CreateTable<Favorite>();
                _connectionSync.CreateTable<ReferenceList>();
                _connectionSync.CreateTable<Ktype>();
                _connectionSync.CreateTable<Manual>();
                _connectionSync.CreateTable<Redirection>();
            }
        }
        #endregion

        #region TableFavorite

        public async Task<IList<Favorite>> GetFavoriteReference()
        {
            return await db.Table<Favorite>().ToListAsync();
        }

        public async Task<int> UpdateorAddFavoriteReference(Favorite favRef)
        {
            // UpdateAsync matches on the primary key and returns 0 when no such row exists, so a
            // new favorite falls through to the insert. For example, an unsaved favorite gives 0
            // from the update and then 1 from InsertAsync.
            int res = await db.UpdateAsync(favRef);
            if (res == 0)
                res = await db.InsertAsync(favRef);
            return res;
        }

        public async Task<int> DeleteFavoriteReference(string code)
        {
            // The lookup is by Code rather than by primary key, and when no favorite has that code
            // nothing is deleted and 0 is returned.
            Favorite favRefToDelete = await db.Table<Favorite>().Where(t => t.Code.Equals(code)).FirstOrDefaultAsync();
            return favRefToDelete == null ? 0 : await db.DeleteAsync(favRefToDelete);
        }

        #endregion

        #region TableReference

        public async Task<List<ReferenceList>> GetReferenceList()
        {
            return await db.Table<ReferenceList>().ToListAsync();
        }

        public async Task<int> InsertReferenceList(List<ReferenceList> list)
        {
            // The true flag runs the whole batch in one transaction, so a failing row leaves none
            // of the list inserted.
            return await db.InsertAllAsync(list, true);
        }
        public async Task<int> DeleteReferenceList()
        {
            return await db.ExecuteAsync("delete from ReferenceList");
        }
        #endregion

        #region KTypeTable

        public async Task<bool> ReferentialKTypesExists()
        {   //On check si la premiere reference n'est pas vide
            return await db.Table<Ktype>().FirstOrDefaultAsync() != null;
        }

        public async Task<int> InsertKTypes(List<Ktype> ktypes)
        {
            return await db.InsertAllAsync(ktypes, true);
        }

        public async Task<List<string>> GetVehicleBrands()
        {
            // The query selects only Marque, so each mapped Ktype has just that property filled,
            // and DISTINCT removes duplicates in SQL.
            return (await db.QueryAsync<Ktype>("SELECT DISTINCT Marque FROM Ktype;")).Select(x => x.Marque).ToList();
        }

        public async Task<List<string>> GetVehicleModels(string brand)
        {
            // Rows are filtered in SQL, but duplicates are removed in memory after every row for
            // the brand has been loaded.
            return (await db.Table<Ktype>().Where(x => x.Marque == brand).ToListAsync()).Select(x => x.Modele).Distinct().ToList();
        }

        public async Task<List<string>> GetVehicleTypes(string brand, string model)
        {
            return (await db.Table<Ktype>().Where(x => x.Marque == brand && x.Modele == model).ToListAsync()).Select(x => x.Type).Distinct().ToList();
        }

        public async Task<List<Ktype>> GetKtypesByBrandAndModelAndType(string brand, string model, string type)
        {
            return await db.Table<Ktype>().Where(x => x.Marque == brand && x.Modele == model && x.Type == type).ToListAsync();
        }
        #endregion

        #region Manual

        public async Task<Manual> GetManualsForOffline(string lang, string code, string ktype)
        {
            // This returns the first manual that matches all three keys, or null when none is
            // cached.
            return await db.Table<Manual>().Where(x => x.Lang == lang && x.ReferenceCode == code && x.KType == ktype).FirstOrDefaultAsync();
        }

        public async Task<int> InsertManualForOffline(Manual manual)
        {
            return await db.InsertAsync(manual);
        }

        #endregion

        #region Redirections

        public int DeleteRedirections()
        {
            // This runs on the synchronous connection, so it blocks the caller, and it returns the
            // number of rows removed.
            return _connectionSync.DeleteAll<Redirection>();
        }
        public async Task<int> InsertRedirections(List<Redirection> redirections)
        {
            return await db.InsertAllAsync(redirections, true);
        }
        public async Task<List<Redirection>> GetRedirections()
        {
            return await db.Table<Redirection>().ToListAsync();
        }
        #endregion
    }
}
