/*
 * One manual id with its label, shown as a notice row.
 */
using System;

namespace BELRAVIO.PCL.Models
{
	public class ManualInfo
	{
        public string QualCol { get; set; }
        public Int32 ManualId { get; set; }
	}
}
