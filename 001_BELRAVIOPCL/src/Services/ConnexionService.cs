/*
 * Opens an async and a synchronous SQLite connection to the same belravio.sqlite file, located
 * through the storage service, and exposes both as public properties for data access code.
 */
using SQLite;

namespace BELRAVIO.PCL.Services
{
    public class ConnexionService : IConnexionService
    {
        public SQLiteAsyncConnection _connection { get; set; }
        public SQLiteConnection _connectionSync { get; set; }

        public ConnexionService(IStorageService storageService)
        {
            if(_connection == null && _connectionSync == null)
            {
                var filepath = storageService.GetPathForFile("belravio.sqlite");
                _connection = new SQLiteAsyncConnection(filepath);
                _connectionSync = new SQLiteConnection(filepath);
            }
        }
    }
}
