/*
 * Named, coded category holding its features; Reference keeps these in CategoryList.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace BELRAVIO.PCL.Models
{
    public class Category : ObservableObject
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public ObservableCollection<Feature> FeatureList { get; set; }
    }
}
