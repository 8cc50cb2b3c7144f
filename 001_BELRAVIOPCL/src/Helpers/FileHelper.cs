/*
 * Stores files in the app's local storage through PCLStorage, with one subfolder per type or
 * folder name. DownloadFile fetches bytes over HTTP and hands them to SaveToFile. SaveToFile
 * overwrites any file of the same name in that subfolder and returns the saved path. GetFile looks
 * a file up in the same folder layout and returns its path, or an empty string when it is absent,
 * creating the subfolder if needed.
 */
using PCLStorage;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BELRAVIO.PCL.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Downloads the file from the provided uri.
        /// </summary>
        /// <returns>The path of the saved file.</returns>
        public static async Task<string> DownloadFile(string url, string type)
        {
            // The handler decompresses GZip responses before GetByteArrayAsync returns the bytes.
            using (HttpClient httpClient = new HttpClient(new HttpClientHandler { AutomaticDecompression = System.Net.DecompressionMethods.GZip }))
            {
                byte[] fileBytes = await httpClient.GetByteArrayAsync(url);
                // The file name is everything after the last '/', so a URL ending in /docs/a.pdf
                // is saved as a.pdf; any query string stays in the name.
                return await SaveToFile(fileBytes, type, url.Split('/').Last());
            }
        }

        public static async Task<string> SaveToFile(byte[] data, string folderName, string name)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);
            IFile file = await folder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);

            using (Stream streamToWriteTo = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                streamToWriteTo.Write(data, 0, data.Length);
            }
            return file.Path;
        }

        public static async Task<string> GetFile(string name, string type)
        {
            IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(type, CreationCollisionOption.OpenIfExists);
            if (await folder.CheckExistsAsync(name) == ExistenceCheckResult.FileExists)
            {
                return (await folder.GetFileAsync(name)).Path;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
