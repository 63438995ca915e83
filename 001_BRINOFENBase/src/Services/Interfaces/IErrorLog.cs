/*
 * Implemented by ErrorLogService; PostErrorMessage takes the repository used to keep the local
 * copy.
 */
using System;
using System.Threading.Tasks;

namespace BRINOFEN.Base.Services.Interfaces
{
    public interface IErrorLog
    {
        Task PostErrorMessage(Repository repository, string message, string stackTrace);
        void LogExceptionToService(Exception ex);
    }
}
