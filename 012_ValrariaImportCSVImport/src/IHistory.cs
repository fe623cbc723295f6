/*
 * Records the progress of one import. WCFService calls InitHistory with the import package JSON
 * and the import name before queuing the task, and the other members report start, rows and
 * finish.
 */
using Valraria.Import.CSVImport.JSON;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Security.Principal;

namespace Valraria.Import.CSVImport
{
    public interface IHistory
    {
        void InitHistory(string JSONCfg, string Name);
        void SetSuccessFavoriteList(int entityType, int id, string option);
        void SetStarted(int total);
        void AddHeaderRowToHistory(ImportRow r);
        void AddRowToHistory(ImportRow r);
        void UpdateHistory();
        void SetFinished();
    }
}
