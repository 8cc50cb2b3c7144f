/*
 * Family code and description with its products, each a SimpleProduct listing reference codes.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace BELRAVIO.PCL.Models
{
    public class Family
    {
        public string FamilyCode { get; set; }
        public string FamilyDesc { get; set; }

        public List<SimpleProduct> Products { get; set; }
    }
}
