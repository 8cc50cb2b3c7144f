/*
 * Logging contract with three severities, each taking a single message string.
 */
namespace BELRAVIO.PCL.Services
{
    public interface ILoggerService
    {
        void Info(string message);

        void Warn(string message);
        
        void Error(string message);       
    }
}
