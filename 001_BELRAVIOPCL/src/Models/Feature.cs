using GalaSoft.MvvmLight;

namespace BELRAVIO.PCL.Models
{
    public class Feature : ObservableObject
    {
        public const string NamePropertyName = "Name";
        string _name = null;
        /// <summary>
        /// Sets and gets the Name property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                Set(ref _name, value, NamePropertyName);
            }
        }
        public const string ValuePropertyName = "Value";
        string _value = null;
        /// <summary>
        /// Sets and gets the Value property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                Set(ref _value, value, ValuePropertyName);
            }
        }
    }
}
