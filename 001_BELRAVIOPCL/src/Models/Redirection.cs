/*
 * Pairs a code with another code and a brand.
 */
namespace BELRAVIO.PCL.Models
{
    public class Redirection
    {
        public string Code { get; set; }
        public string Other_Code { get; set; }
        public string Brand { get; set; }
    }
}
