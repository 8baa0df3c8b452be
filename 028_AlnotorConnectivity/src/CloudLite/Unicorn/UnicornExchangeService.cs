using System.Threading.Tasks;

namespace Alnotor.Connectivity.CloudLite.Unicorn
{
    /// <summary>
    /// Онлайн-доступ устройств к серверу базы через сервис. Прокси в поставку не входит: служба не запускается.
    /// </summary>
    public class UnicornExchangeService
    {
        public bool IsRunning { get; private set; }

        public Task<bool> Initialize(string databaseUrl, string cloudHost, string token)
        {
            Log.Write("UnicornExchangeService: онлайн-прокси не входит в поставку, служба не запущена", Log.LogType.Info);
            IsRunning = false;
            return Task.FromResult(false);
        }

        public Task Stop()
        {
            IsRunning = false;
            return Task.FromResult(0);
        }
    }
}
