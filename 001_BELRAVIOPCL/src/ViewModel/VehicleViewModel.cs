/*
 * Drives a cascading vehicle picker for one product reference. Init loads the reference's vehicles
 * and brands. BrandSelected, ModelSelected and TypeSelected then narrow them to models, types and
 * finally matching KType records. The chosen brand and model are kept in fields so that later
 * filters also match earlier choices. CheckAndGetNotices fetches manuals for one KType into
 * Notices, which ShowNoticesCommand passes on, so it must run first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Items;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.Services;
using System.Linq;
using System.Collections.ObjectModel;
using Flurry.Analytics.Portable;
using Plugin.Settings;

namespace BELRAVIO.PCL.ViewModel
{
    public class VehicleViewModel : ViewModelBase
    {
        readonly INavigationService nav;
        readonly ILoggerService logger;
        readonly IDialogService dialog;
        readonly IDataService db;
        readonly IRestApi restApi;
        RelayCommand<string> brandSelectedCommand;
        RelayCommand<string> modelSelectedCommand;
        RelayCommand<string> typeSelectedCommand;
        RelayCommand<int> showNoticesCommand;
        string referenceCode;
        string lang;
        string brandSelected;
        string modelSelected;
        string typeSelected;
        /// <summary>
        /// Vehicle list of the current reference, read by every filter; it stays null until Init
        /// runs, so Init must come before any selection command.
        /// </summary>
        List<Ktype> referential;

        public List<NoticeItem> Notices { get; set; }


        public List<string> Brands { get; private set; }
        public List<string> Models { get; private set; }
        public List<string> Types { get; private set; }
        public ObservableCollection<Ktype> KTypes { get; private set; }


        public VehicleViewModel(INavigationService nav, ILoggerService log, IDataService favDs, IRestApi restApi, IDialogService dial)
        {
            dialog = dial;
            this.nav = nav;
            logger = log;
            db = favDs;
            this.restApi = restApi;
            Brands = new List<string>();
            Models = new List<string>();
            Types = new List<string>();
            KTypes = new ObservableCollection<Ktype>();
        }

        public void Init(Reference reference)
        {
            referenceCode = reference.Code;
            referential = reference.VehicleList;
            // Falls back to "fr" when no language setting is stored.
            lang = CrossSettings.Current.GetValueOrDefault(Constants.Lang, "fr");

            var brands = referential.Select(x => x.Marque).Distinct().OrderBy(x => x).ToList();
            // The "--" entry goes first after sorting; picking it as a brand yields a model list
            // holding only "--", unless a vehicle has that brand.
            brands.Insert(0, "--");
            Brands = new List<string>(brands);
        }

        /// <summary>
        /// Each command is created on first read and cached in its backing field.
        /// </summary>
        public RelayCommand<string> BrandSelected =>
            brandSelectedCommand ?? (brandSelectedCommand = new RelayCommand<string>(brand =>
            {
                try
                {
                    brandSelected = brand;
                    // Only Models is rebuilt here, and Types and KTypes keep their contents until
                    // the next model or type selection. A new list is assigned and announced so
                    // that bindings re-read it.
                    var models = referential.Where(x => x.Marque == brand).Select(x => x.Modele).Distinct().OrderBy(x => x).ToList();
                    models.Insert(0, "--");
                    Models = new List<string>(models);
                    RaisePropertyChanged("Models");
                }
                catch (Exception)
                {
                    throw;
                }
            }));

        public RelayCommand<string> ModelSelected =>
            this.modelSelectedCommand ?? (this.modelSelectedCommand = new RelayCommand<string>(model =>
            {
                try
                {
                    modelSelected = model;
                    // Matching on the stored brand as well keeps same-named models of other brands
                    // out of the result.
                    var types = referential.Where(x => x.Marque == brandSelected && x.Modele == model).Select(x => x.Type).Distinct().OrderBy(x => x).ToList();
                    types.Insert(0, "--");
                    Types = new List<string>(types);
                    RaisePropertyChanged("Types");
                }
                catch (Exception)
                {
                    throw;
                }
            }));

        public RelayCommand<string> TypeSelected => this.typeSelectedCommand ?? (this.typeSelectedCommand = new RelayCommand<string>(type =>
        {
            try
            {
                typeSelected = type;
                // Vehicles matching all three choices, ordered by Ctr_Debut ascending; KTypes is
                // cleared and refilled in place so bindings to the collection stay attached.
                var ktypes = referential.Where(x => x.Marque == brandSelected && x.Modele == modelSelected && x.Type == type).OrderBy(x => x.Ctr_Debut);
                KTypes.Clear();
                foreach (var k in ktypes)
                {
                    KTypes.Add(k);
                }
                RaisePropertyChanged("KTypes");
            }
            catch (Exception)
            {
                throw;
            }
        }));

        /// <summary>
        /// The position indexes KTypes as TypeSelected last filled it; Notices must already hold
        /// CheckAndGetNotices' result for that position.
        /// </summary>
        public RelayCommand<int> ShowNoticesCommand => this.showNoticesCommand ?? (this.showNoticesCommand = new RelayCommand<int>(position => {
            nav.NavigateTo(ViewModelLocator.NoticesPageKey, new NoticeNavigationArg()
            {
                KType = this.KTypes[position].KType,
                Lang = lang,
                Notices = Notices
            });
        }));

        public async Task<bool> CheckAndGetNotices(int position)
        {
            try
            {
                // An out-of-range position throws from the KTypes indexer before any request is
                // sent.
                List<ManualForRef> manualsGroupedByRef = await restApi.GetManuals(lang, referenceCode, KTypes[position].KType);
                AnalyticsApi.LogEvent(Constants.FlurryTecdocListManuals);
                // Flattens the groups: each adds a header row with its item id and label, then one
                // row per manual, so groups with two and one manuals give five items.
                Notices = new List<NoticeItem>();
                foreach (var item in manualsGroupedByRef)
                {
                    Notices.Add(new NoticeItem() { Id = item.ItemMpId, Label = item.ItemMp, IsHeader = true});
                    foreach (var man in item.Manuals)
                    {
                        Notices.Add(new NoticeItem() { Id = man.ManualId, Label = man.QualCol});
                    }
                }
                    
                // False only when no groups come back; a group without manuals still adds its
                // header.
                return Notices.Count > 0;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
