using CommonServiceLocator;
using GalaSoft.MvvmLight.Views;

namespace BELRAVIO.Droid.Helpers
{
    public abstract class ActivityBaseEx : ActivityBase
    {
        public NavigationService GlobalNavigation => (NavigationService)ServiceLocator.Current.GetInstance<INavigationService>();

        public IDialogService Dialog => ServiceLocator.Current.GetInstance<IDialogService>();

        protected abstract void FinishedInitializing();

        // A row of a list of headers and items: the layout that fits it, showing its label.
        protected Android.Views.View GetListRow(bool isHeader, string label)
        {
            var view = LayoutInflater.Inflate(isHeader ? Resource.Layout.ListHeaderItem : Resource.Layout.ListItem, null);
            ((Android.Widget.TextView)view.FindViewById(Resource.Id.itemLabel)).Text = label;
            return view;
        }
    }
}
