using GalaSoft.MvvmLight;

namespace BELRAVIO.PCL.Models
{
    public class Kit : ObservableObject
    {
        public const string CodePropertyName = "Code";
        string _code = null;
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

        public const string QuantityPropertyName = "Quantity";
        int _quantity = 0;
        /// <summary>
        /// Sets and gets the Quantity property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int Quantity
        {
            get
            {
                return _quantity;
            }

            set
            {
                Set(ref _quantity, value, QuantityPropertyName);
            }
        }

        public const string GenericNamePropertyName = "GenericName";
        string _genericName = null;
        /// <summary>
        /// Sets and gets the GenericName property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string GenericName
        {
            get
            {
                return _genericName;
            }

            set
            {
                Set(ref _genericName, value, GenericNamePropertyName);
            }
        }

        public const string SoldAlonePropertyName = "SoldAlone";
        bool _soldAlone = false;
        /// <summary>
        /// Sets and gets the SoldAlone property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool SoldAlone
        {
            get
            {
                return _soldAlone;
            }

            set
            {
                Set(ref _soldAlone, value, SoldAlonePropertyName);
            }
        }
    }
}
