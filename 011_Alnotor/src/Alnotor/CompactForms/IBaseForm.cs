namespace Alnotor.CompactForms
{
    /// <summary>
    /// Главная форма клиента, поверх которой идут экраны FormStack
    /// </summary>
    public interface IBaseForm
    {
        void ShowWaitMessage(string strText);

        void HideWaitMessage();

        /// <summary>
        /// Показывает вход пользователя
        /// </summary>
        void ProcessLogin();
    }
}
