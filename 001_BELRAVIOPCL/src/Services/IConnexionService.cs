/*
 * Exposes the async and synchronous SQLite connections that DataService reads at construction.
 */
using SQLite;

namespace BELRAVIO.PCL.Services
{
    public interface IConnexionService
    {
        SQLiteAsyncConnection _connection { get; set; }
        SQLiteConnection _connectionSync { get; set; }
    }
}
