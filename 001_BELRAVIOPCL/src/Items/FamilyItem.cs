/*
 * Label and code for one family list row; IsHeader flags header rows.
 */
namespace BELRAVIO.PCL.Items
{
    public class FamilyItem
    {
        public string Label { get; set; }
        public string Code { get; set; }
        public bool IsHeader { get; set; }
    }
}
