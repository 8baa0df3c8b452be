namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Экран блокировки: сеанс ждёт, пока пользователь не войдёт снова
    /// </summary>
    public class WaitScreenWindow : ClientScreen
    {
        public WaitScreenWindow()
        {
            Header.Text = LR.Get("The terminal is locked");
            AddButton(LR.Get("Log in"), delegate { Close(); });
        }
    }
}
