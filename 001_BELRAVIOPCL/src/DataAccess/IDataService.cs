/*
 * Contract for the local store that DataService implements, covering favorites, reference lists,
 * vehicle types, offline manuals and redirections. Initialize creates the tables and has to run
 * before the other calls. Write methods return an affected-row count.
 */
using BELRAVIO.PCL.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELRAVIO.PCL.DataAccess
{
	public interface IDataService
	{
		void Initialize();

		Task<IList<Favorite>> GetFavoriteReference();

		Task<int> UpdateorAddFavoriteReference(Favorite favRef);

		Task<int> DeleteFavoriteReference(string code);

		Task<List<ReferenceList>> GetReferenceList();

		Task<int> DeleteReferenceList();

		Task<int> InsertReferenceList(List<ReferenceList> list);

		Task<int> InsertKTypes(List<Ktype> ktypes);

		Task<List<string>> GetVehicleBrands();

		Task<List<string>> GetVehicleModels(string brand);

		Task<List<string>> GetVehicleTypes(string brand, string model);

		Task<List<Ktype>> GetKtypesByBrandAndModelAndType(string brand, string model, string type);

		Task<Manual> GetManualsForOffline(string lang, string code, string ktype);

		Task<int> InsertManualForOffline(Manual manual);

		Task<int> InsertRedirections(List<Redirection> redirections);

		Task<List<Redirection>> GetRedirections();

		/// <summary>
		/// This is the only synchronous member, and it returns the number of rows removed.
		/// </summary>
		int DeleteRedirections();
	}
}
