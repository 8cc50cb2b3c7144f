/*
 * Lists the notices passed in by navigation and provides their PDF manuals. Setting Args copies
 * its notices into Notices, which raises change notification. GetPDF uses Args' language and
 * KType, so Args must be set first. It fetches a manual as base64, logs an analytics event,
 * decodes the bytes and saves them to a local file, returning that file's path. ShowNoticeCommand
 * opens a given path on the PDF page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flurry.Analytics.Portable;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BELRAVIO.PCL.DataAccess;
using BELRAVIO.PCL.Helpers;
using BELRAVIO.PCL.Items;
using BELRAVIO.PCL.Services;

namespace BELRAVIO.PCL.ViewModel
{
    public class NoticesViewModel : ViewModelBase
    {
        private readonly INavigationService nav;
        private readonly ILoggerService logger;
        private readonly IRestApi restApi;
        private RelayCommand<string> showNoticeCommand;
        private List<NoticeItem> notices;
        private NoticeNavigationArg args;

        public NoticeNavigationArg Args
        {
            get => args;
            set
            {
                args = value;
                // Args must not be null here, because args.Notices is read at once.
                Notices = new List<NoticeItem>(args.Notices);
            }
        }

        public List<NoticeItem> Notices
        {
            get => notices;
            set => Set(ref notices, value);
        }

        public NoticesViewModel(INavigationService nav, ILoggerService log, IRestApi restApi)
        {
            this.nav = nav;
            logger = log;
            this.restApi = restApi;
        }

        public async Task<string> GetPDF(int manualId)
        {
            try
            {
                // For example, manualId 42 gives the file name manual-42.pdf.
                var name = $"manual-{manualId}.pdf";

                var base64 = await this.restApi.GetManual(Args.Lang, Args.KType, manualId);

                AnalyticsApi.LogEvent(Constants.FlurryTecdocConsultPdf);

                return await FileHelper.SaveToFile(Convert.FromBase64String(base64), "pdf", name);

            }
            catch (Exception)
            {
                // Any failure in fetching, decoding or saving returns an empty string instead of a
                // path.
                return string.Empty;
            }
        }

        public RelayCommand<string> ShowNoticeCommand => showNoticeCommand ?? (showNoticeCommand = new RelayCommand<string>(path =>
        {
            try
            {
                nav.NavigateTo(ViewModelLocator.PdfPageKey, path);
            }
            catch (Exception e)
            {
                throw e;
            }
        }));
    }
}
