/*
 * Bundles the KType, language and notices passed when navigating to the notices page.
 */
using System.Collections.Generic;

namespace BELRAVIO.PCL.Items
{
    public class NoticeNavigationArg
    {
        public string KType { get; set; }
        public List<NoticeItem> Notices { get; set; }
        public string Lang { get; set; }
    }
}
