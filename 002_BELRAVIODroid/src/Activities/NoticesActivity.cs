/*
 * Shows the notices described by the navigation argument and opens one as a PDF. A tap on a
 * non-header row shows a loading overlay and awaits a local path to the notice's PDF from the view
 * model. It then removes the overlay. A null or empty path brings up an error dialog; any other
 * path goes to the view model's show command.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using AndroidHUD;
using BELRAVIO.Droid.Helpers;
using BELRAVIO.PCL.Items;
using BELRAVIO.PCL.ViewModel;
using GalaSoft.MvvmLight.Helpers;

namespace BELRAVIO.Droid.Activities
{
    [Activity(Label = "TechScan", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NoticesActivity : ActivityBaseEx
    {
        [InjectView(Resource.Id.noticesList)]
        ListView noticesList;

        public NoticesViewModel VM => App.Locator.Notices;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.NoticesView);
            Cheeseknife.Inject(this);

            ActionBar.Title = GetString(Resource.String.notices_title);

            // GetAndRemoveParameter takes the argument out of the navigation service once read, so
            // it is kept on the view model for the rest of the screen's life.
            this.VM.Args = GlobalNavigation.GetAndRemoveParameter<NoticeNavigationArg>(Intent);
            noticesList.Adapter = this.VM.Notices.GetAdapter((position, notice, convertView) => GetListRow(notice.IsHeader, notice.Label));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Cheeseknife.Reset(this);
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Dismissing here keeps the overlay from staying up when the activity leaves the
            // screen during a download.
            AndHUD.Shared.Dismiss(this);
        }

        [InjectOnItemClick(Resource.Id.noticesList)]
        async void NoticesList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            NoticeItem notice = this.VM.Notices[e.Position];
            if (notice.IsHeader)
            {
                return;
            }

            // A progress of -1 shows an indeterminate spinner rather than a percentage.
            AndHUD.Shared.Show(this, Resources.GetString(Resource.String.loadingNotice), -1, MaskType.Clear);

            string path = await this.VM.GetPDF(notice.Id);

            AndHUD.Shared.Dismiss(this);

            // The dialog's callback does nothing, so the user stays on the list after closing it.
            if (string.IsNullOrEmpty(path))
            {
                await Dialog.ShowError(GetString(Resource.String.noticeNotLoaded), GetString(Resource.String.general_error), "OK", () => { });
            }
            else
            {
                this.VM.ShowNoticeCommand.Execute(path);
            }
        }

        protected override void FinishedInitializing()
        {
        }
    }
}
