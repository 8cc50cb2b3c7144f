namespace BELRAVIO.PCL.Services
{
    public interface IStorageService
    {
        string GetPathForFileAsync(string file);
    }
}
