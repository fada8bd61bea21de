/*
 * Listens for files shared into the app and opens a page for adding them as a document. Initialize
 * must run once, after the ICrossShare implementation is registered.
 */
using System;
using garbeRex.Patient.Models;
using garbeRex.Patient.Sections.Documents.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.Services
{
    public class CrossShareManager
    {
        public static void Initialize()
        {
            CrossShare.Current.OnFileReceived += Current_OnFileReceived;
        }

        /// <summary>
        /// Drops the share when no Shell exists yet. Otherwise it navigates on the main thread
        /// after a one-second delay.
        /// </summary>
        private static void Current_OnFileReceived(object sender, CrossShareEventArgs e)
        {
            if (Shell.Current != null)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(1000);
                    await Shell.Current.Navigation.PopToRootAsync();
                    var mainPageDocuments = new MainPage();
                    var addDocumentPage = new AddDocumentPage(e.Files);
                    await Shell.Current.Navigation.PushAsync(addDocumentPage);
                    // After PopToRoot and the push, inserting MainPage beneath the new page makes
                    // Back lead to the documents list rather than the root.
                    Shell.Current.Navigation.InsertPageBefore(mainPageDocuments, addDocumentPage);
                });
            }
        }
    }
}
