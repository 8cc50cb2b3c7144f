/*
 * Vehicle type record stored by sqlite-net and read from JSON, with a database index on Marque;
 * the two formatted properties are computed for display and excluded from both storage and JSON.
 */
using System;
using SQLite;
using Newtonsoft.Json;

namespace BELRAVIO.PCL.Models
{
    public class Ktype
    {
        public string KType { get; set; }
        [Indexed]
        public string Marque { get; set; }
        public string Modele { get; set; }
        public string Type { get; set; }
        public Int32 CC { get; set; }
        public Int32 Power { get; set; }
        public Int32 HP { get; set; }
        public Int32 Ctr_Debut { get; set; }
        public Int32 Ctr_Fin { get; set; }

        [Ignore]
        [JsonIgnore]
        public string CtrDebutFormatted
        {
            get
            {
                // Only a positive six-digit value is formatted, by putting its last two digits
                // before its first four: 201503 gives 03/2015. Zero, negatives and other lengths
                // such as 20153 give an empty string, and CtrFinFormatted follows the same rule.
                if (Ctr_Debut > 0 && Ctr_Debut.ToString().Length == 6)
                {
                    return Ctr_Debut.ToString().Substring(4, 2) + "/" + Ctr_Debut.ToString().Substring(0, 4);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [Ignore]
        [JsonIgnore]
        public string CtrFinFormatted
        {
            get
            {
                if (Ctr_Fin > 0 && Ctr_Fin.ToString().Length == 6)
                {
                    return Ctr_Fin.ToString().Substring(4, 2) + "/" + Ctr_Fin.ToString().Substring(0, 4);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
