/*
 * Holds the favourite references that the favourites page shows. The collection is shared:
 * MainViewModel refills it, and DetailViewModel adds and removes entries. DeleteFavCommand removes
 * a favourite from the database by Code and then from the collection. If the database call throws,
 * the collection is left unchanged.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using Plugin.Connectivity;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.Services;

namespace BELRAVIO.PCL.ViewModel
{
    public class FavoritesViewModel : ViewModelBase
    {
        private readonly ILoggerService loggerService;
        private readonly IDataService db;
        private RelayCommand<Reference> deleteFavCommand;

        public ObservableCollection<Reference> FavoriteReferences { get; set; }

        public FavoritesViewModel(ILoggerService log, IDataService ds)
        {
            loggerService = log;
            db = ds;

            FavoriteReferences = new ObservableCollection<Reference>();
        }

        public RelayCommand<Reference> DeleteFavCommand => deleteFavCommand ?? (deleteFavCommand = new RelayCommand<Reference>(async reference =>
        {
            try
            {
                await this.db.DeleteFavoriteReference(reference.Code);
                FavoriteReferences.Remove(reference);
            }
            catch (System.Exception e)
            {
                AsyncErrorHandler.HandleException(e);
            }
        }));
    }
}
