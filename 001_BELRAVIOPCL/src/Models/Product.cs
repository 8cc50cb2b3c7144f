/*
 * Product code and description, exposed by Reference.Product.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace BELRAVIO.PCL.Models
{
    public class Product : ObservableObject
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
