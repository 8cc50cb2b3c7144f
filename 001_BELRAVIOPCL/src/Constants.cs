/*
 * Shared string constants: the API base address, a language key, category codes, a web link, the
 * two vehicle lookup keys and analytics event names.
 */
namespace BELRAVIO.PCL
{
    public static class Constants
    {
        /// <summary>
        /// This base address has no trailing slash, and every route template in IRestApi begins
        /// with one, so the two join into a single well-formed path.
        /// </summary>
        public const string ServerAdress = "https://techscanner-api.company.example";
        public const string Lang = "lang";
        public const string CategoryDocuments = "DOCS";
        public const string CategoryKit = "KITS";
        public const string CategoryMarketing = "MAR";
        public const string CategoryVideo = "VID";
        public const string CategoryNotices = "NOT";
        public const string CategoryHome = "ACC";
        public const string urlBELRAVIO = "http://www.company.example/automotive";
        public const string Registration = "immat";
        public const string VIN = "vin";

        #region Analytics
        public const string FlurryTecdocConsultPdf = "Tecdoc_Consult_Pdf";
        public const string FlurryTecdocListManuals = "Tecdoc_List_Manuals";
        public const string FlurryFNASearchRegistration = "FNA_Search_Registration";
        #endregion
    }
}
