/*
 * Favorite row stored by sqlite-net in the Favorite table, keyed by an auto-incremented integer.
 * Code, FavRef and ProductDescription raise PropertyChanged through Set with the name constants,
 * so bindings refresh on change. The id property raises it under its own member name. Updated is a
 * plain auto-property and raises nothing. FavRef holds raw bytes, which sqlite-net stores as a
 * blob column.
 */
using System;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using SQLite;

namespace BELRAVIO.PCL.Models
{
    [Table("Favorite")]
    public class Favorite : ObservableObject
    {
        public const string CodePropertyName = "Code";
        public const string FavRefPropertyName = "FavRef";
        public const string ProductDescPropertyName = "ProductDescription";

        string _code = null;
        int _id = 0;
        byte[] _favRef = null;
        string _productDesc = null;
        [PrimaryKey, AutoIncrement]
        public int id
        {
            get { return _id; }
            set { Set(ref _id, value); }
        }
        /// <summary>
        /// Sets and gets the Code property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Code
        {
            get
            {
                return _code;
            }

            set
            {
                Set(ref _code, value, CodePropertyName);
            }
        }
        public byte[] FavRef { 
            get { return _favRef; } 
            set { Set(ref _favRef, value, FavRefPropertyName); }
        }
        public DateTime Updated { get; set; }
        public string ProductDescription {
            get { return _productDesc; }
            set { Set(ref _productDesc, value, ProductDescPropertyName); }
        }
    }
}
