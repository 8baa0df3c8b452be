/*
 * Provides the reconnect instruction that is appended to the error thrown when the terminal is not
 * connected during a server download. The text is run through LR.Get on each access rather than
 * being stored.
 */
namespace Alnotor.ZalvaVik
{
    internal static class Messages
    {
        internal static string Reconnect
        {
            get
            {
                return LR.Get("Не удалось установить соединение с терминалом. Установите терминал в док, выполните соединение при помощи Центра устройств Windows (или ActiveSync) или подключите Android-устройство и повторите попытку. Если вы работаете с Android-устройством и повторное подключение не помогает, попробуйте перезагрузить устройство. Если с Android-устройством будет выполняться обмен в режиме ADB, необходимо включить режим разработчика и отладку через USB на устройстве (см. https://support.example/49246/).");
            }
        }

    }
}
