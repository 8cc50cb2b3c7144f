using CommonServiceLocator;
using GalaSoft.MvvmLight.Views;

namespace BELRAVIO.Droid.Helpers
{
    public abstract class ActivityBaseEx : ActivityBase
    {
        public NavigationService GlobalNavigation => (NavigationService)ServiceLocator.Current.GetInstance<INavigationService>();

        public IDialogService Dialog => ServiceLocator.Current.GetInstance<IDialogService>();

        protected abstract void FinishedInitializing();
    }
}
