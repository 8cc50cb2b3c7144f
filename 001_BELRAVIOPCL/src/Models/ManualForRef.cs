/*
 * Group of manuals under one item id and label, as GetManuals returns.
 */
using System;
using System.Collections.Generic;

namespace BELRAVIO.PCL.Models
{
    public class ManualForRef
    {
        public Int32 ItemMpId { get; set; }
        public string ItemMp { get; set; }
        public List<ManualInfo> Manuals { get; set; }
    }
}
