/*
 * Product code and description with its reference codes; Registration is settable only inside this
 * assembly.
 */
using System.Collections.Generic;

namespace BELRAVIO.PCL.Models
{
    public class SimpleProduct
    {
        public string ProductCode { get; set; }
        public string ProductDesc { get; set; }
        public List<string> References { get; set; }
        public string Registration { get; internal set; }
    }
}
