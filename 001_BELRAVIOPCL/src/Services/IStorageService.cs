/*
 * Resolves a file name into a full path, with the implementation deciding where.
 */
namespace BELRAVIO.PCL.Services
{
    public interface IStorageService
    {
        string GetPathForFile(string file);
    }
}
