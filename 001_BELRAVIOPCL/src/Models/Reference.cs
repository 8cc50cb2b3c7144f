/*
 * Product reference with its documents, pictures, categories, kits, compatible vehicles and
 * product. Code, Product and Updated raise PropertyChanged when set. The collections are plain
 * auto-properties, so only changes inside an ObservableCollection notify, and assigning a new
 * collection does not. VehicleList is a List and notifies nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;
using GalaSoft.MvvmLight;

namespace BELRAVIO.PCL.Models
{
    public class Reference : ObservableObject
    {
		string _code;
        public string Code
        {
            get { return _code; }
            set { Set("Code", ref _code, value); }
        }
        public ObservableCollection<Document> DocumentList { get; set; }
        public ObservableCollection<string> PictureList { get; set; }
        public ObservableCollection<Category> CategoryList { get; set; }
        public ObservableCollection<Kit> KitList { get; set; }
        public List<Ktype> VehicleList { get; set; }
		Product product;
        public Product Product
        {
            get { return product; }
            set { Set("Product", ref product, value); }
        }

		DateTime _updated;
        public DateTime Updated {
            get { return _updated; }
            set { Set("Updated", ref _updated, value); }
        }
    }
}
