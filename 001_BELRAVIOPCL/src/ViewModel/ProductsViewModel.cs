/*
 * Builds the list for one product: a header item with the product's code and description, followed
 * by one item per reference code, each using the code as its label. Products and Registration are
 * plain auto-properties, so replacing them raises no change notification.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Views;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Items;
using BELRAVIO.PCL.Models;
using BELRAVIO.PCL.Services;

namespace BELRAVIO.PCL.ViewModel
{
    public class ProductsViewModel : ViewModelBase
    {
        private readonly INavigationService nav;
        private readonly ILoggerService logger;

        public List<ProductItem> Products { get; set; }

        public string Registration { get; set; }

        public ProductsViewModel(INavigationService nav, ILoggerService log, IRestApi restApi)
        {
            this.nav = nav;
            logger = log;
        }

        public void GetData(SimpleProduct simpleProduct)
        {
            Registration = simpleProduct.Registration;

            // Each call to GetData rebuilds the list from scratch, with the header first.
            Products = new List<ProductItem> {new ProductItem {Code = simpleProduct.ProductCode, Label = simpleProduct.ProductDesc, IsHeader = true}};
            foreach (var @ref in simpleProduct.References)
            {
                Products.Add(new ProductItem { Code = @ref, Label = @ref });
            }
        }
    }
}
