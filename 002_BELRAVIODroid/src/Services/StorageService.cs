using System;
using System.IO;
using BELRAVIO.PCL.Services;

namespace BELRAVIO.Droid.Services
{
    public class StorageService : IStorageService
    {
        // On Android, Personal maps to the app's private files directory.
        public string GetPathForFile(string file) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), file);
    }
}
