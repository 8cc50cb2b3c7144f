/*
 * Manual lookup keyed by language, reference code and KType; sqlite-net skips Manuals and stores
 * ManualsBlobbed as text.
 */
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json;

namespace BELRAVIO.PCL.Models
{
    public class Manual
    {
        public string Lang { get; set; }
        public string ReferenceCode { get; set; }
        public string KType { get; set; }
        [Ignore]
        public List<ManualForRef> Manuals { get; set; }

        public string ManualsBlobbed { get; set; }
    }
}
