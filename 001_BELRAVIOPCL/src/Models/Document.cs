using GalaSoft.MvvmLight;

namespace BELRAVIO.PCL.Models
{
    public class Document : ObservableObject
    {
        public const string PathPropertyName = "Path";
        string _path = null;
        /// <summary>
        /// Sets and gets the Path property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }

            set
            {
                Set(ref _path, value, PathPropertyName);
            }
        }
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
        public const string MimePropertyName = "Mime";
        string _mime = null;
        /// <summary>
        /// Sets and gets the Mime property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Mime
        {
            get
            {
                return _mime;
            }

            set
            {
                Set(ref _mime, value, MimePropertyName);
            }
        }
    }
}
