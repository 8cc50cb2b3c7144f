/*
 * One notice row; VehicleViewModel builds these and flags group headers.
 */
using System;

namespace BELRAVIO.PCL.Items
{
    public class NoticeItem
    {
        public string Label { get; set; }
        public Int32 Id { get; set; }
        public bool IsHeader { get; set; }
    }
}
