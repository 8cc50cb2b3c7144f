using GalaSoft.MvvmLight;
using SQLite;

namespace BELRAVIO.PCL.Models
{
	public class ReferenceList : ObservableObject
	{
		string _code = null;
		int _id = 0;
		[PrimaryKey, AutoIncrement]
		public int id
		{
			get { return _id; }
			set { Set("id", ref _id, value); }
		}
		/// <summary>
        /// Sets and gets the Code property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public const string CodePropertyName = "Code";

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
	}
}
