/*
 * Label and code for one product list row; IsHeader flags header rows.
 */
using BELRAVIO.PCL.Models;

namespace BELRAVIO.PCL.Items
{
    public class ProductItem
    {
        public string Label { get; set; }
        public string Code { get; set; }
        public bool IsHeader { get; set; }
    }
}
