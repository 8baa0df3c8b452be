namespace Alnotor.CompactForms
{
    /// <summary>
    /// Переход по ссылке текста: адрес и вид действия
    /// </summary>
    public delegate void OnDirectionCallback(string strDirection, string actionType);

    /// <summary>
    /// Текст с разметкой и ссылками
    /// </summary>
    public static class TextBlock
    {
        /// <summary>
        /// Пользователь выбрал ссылку
        /// </summary>
        public static event OnDirectionCallback OnUrlDirection;
    }
}
