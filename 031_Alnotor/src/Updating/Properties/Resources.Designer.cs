using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Alnotor.Updating.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Alnotor.Updating.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static string Get(string key)
        {
            return ResourceManager.GetString(key, resourceCulture);
        }

        public static string _Alias => Get("_Alias");
        public static string Go_to_personal_account => Get("Go_to_personal_account");
        public static string Loading => Get("Loading");
        public static string Loading0 => Get("Loading0");
        public static string ZalvaVik => Get("ZalvaVik");
        public static string Mobile_SMARTS0 => Get("Mobile_SMARTS0");
        public static string Mobile_SMARTS1 => Get("Mobile_SMARTS1");
        public static string res => Get("res");
        public static string Sign_In => Get("Sign_In");
        public static string Sign_Out => Get("Sign_Out");
        public static string Synchronize_data_with_LK => Get("Synchronize_data_with_LK");
        public static string Url_базы_данных_ZalvaVik_ => Get("Url_базы_данных_ZalvaVik_");
        public static string Авторизоваться => Get("Авторизоваться");
        public static string Адрес => Get("Адрес");
        public static string Адрес_сервера => Get("Адрес_сервера");
        public static string Аутентификация_по_пользователю => Get("Аутентификация_по_пользователю");
        public static string База_данных => Get("База_данных");
        public static string Базы_данных_ZalvaVik => Get("Базы_данных_ZalvaVik");
        public static string Базы_данных_удаленного_сервера => Get("Базы_данных_удаленного_сервера");
        public static string Введите_Url_базы_данных_на_дру => Get("Введите_Url_базы_данных_на_дру");
        public static string Вручную_ввести_Url_для_подключ => Get("Вручную_ввести_Url_для_подключ");
        public static string Выберите_папку_с_базой_данных => Get("Выберите_папку_с_базой_данных");
        public static string Выберите_способ_подключения => Get("Выберите_способ_подключения");
        public static string Выберите_шаблон_приложения => Get("Выберите_шаблон_приложения");
        public static string Выберите_шаблон_приложения_для => Get("Выберите_шаблон_приложения_для");
        public static string Выгрузить_на_ТСД => Get("Выгрузить_на_ТСД");
        public static string Выход => Get("Выход");
        public static string Далее => Get("Далее");
        public static string для_NET_3_5 => Get("для_NET_3_5");
        public static string для_NET_3_50 => Get("для_NET_3_50");
        public static string для_NET_4_6 => Get("для_NET_4_6");
        public static string для_NET_4_60 => Get("для_NET_4_60");
        public static string Добавить => Get("Добавить");
        public static string Добавить_базу_данных_из_папки_ => Get("Добавить_базу_данных_из_папки_");
        public static string Добавить_базу_данных_расположе => Get("Добавить_базу_данных_расположе");
        public static string Добавить_для_текущей_машины_по0 => Get("Добавить_для_текущей_машины_по0");
        public static string Добавление_базы_данных_Mobile_ => Get("Добавление_базы_данных_Mobile_");
        public static string Дополнительные => Get("Дополнительные");
        public static string Доступно_для_скачивания_обновл => Get("Доступно_для_скачивания_обновл");
        public static string Доступно_обновление_до => Get("Доступно_обновление_до");
        public static string Загрузка_ZalvaVik => Get("Загрузка_ZalvaVik");
        public static string Имя_машины => Get("Имя_машины");
        public static string Имя_пользователя => Get("Имя_пользователя");
        public static string Информация_по_ZalvaVik_и_ => Get("Информация_по_ZalvaVik_и_");
        public static string Использовать_https => Get("Использовать_https");
        public static string Истёк_срок_подписки_на_обновле => Get("Истёк_срок_подписки_на_обновле");
        public static string Как_подключиться_к_базе_данных => Get("Как_подключиться_к_базе_данных");
        public static string Код_базы => Get("Код_базы");
        public static string Комментарий => Get("Комментарий");
        public static string Копировать => Get("Копировать");
        public static string Нажмите_дважды_чтобы_создать_новую_папку => Get("Нажмите_дважды_чтобы_создать_новую_папку");
        public static string Назад => Get("Назад");
        public static string Наименование => Get("Наименование");
        public static string Найти_базу_данных_поиском_в_ло => Get("Найти_базу_данных_поиском_в_ло");
        public static string Настройка => Get("Настройка");
        public static string настройки => Get("настройки");
        public static string Настройки_локального_сервера => Get("Настройки_локального_сервера");
        public static string Новая_версия => Get("Новая_версия");
        public static string Новое_в_ZalvaVik => Get("Новое_в_ZalvaVik");
        public static string О_системе => Get("О_системе");
        public static string Обновить => Get("Обновить");
        public static string Обновить_до_Net_4_6_1 => Get("Обновить_до_Net_4_6_1");
        public static string Обновить_до_Net_4_6_10 => Get("Обновить_до_Net_4_6_10");
        public static string Обновление_базы_данных_Mobile_ => Get("Обновление_базы_данных_Mobile_");
        public static string Обратиться_в_техническую_подде0 => Get("Обратиться_в_техническую_подде0");
        public static string ОК => Get("ОК");
        public static string от => Get("от");
        public static string Открыть => Get("Открыть");
        public static string Открыть_ExcelCsv_обмен0 => Get("Открыть_ExcelCsv_обмен0");
        public static string Открыть_десктоп => Get("Открыть_десктоп");
        public static string Открыть_каталог_базы => Get("Открыть_каталог_базы");
        public static string Открыть_каталог_файлов_лога0 => Get("Открыть_каталог_файлов_лога0");
        public static string Открыть_клиент_для_ПК => Get("Открыть_клиент_для_ПК");
        public static string Открыть_менеджер_лицензий1 => Get("Открыть_менеджер_лицензий1");
        public static string Отмена => Get("Отмена");
        public static string Отмена_поиска => Get("Отмена_поиска");
        public static string Отменить => Get("Отменить");
        public static string Папка => Get("Папка");
        public static string Папка_обмена => Get("Папка_обмена");
        public static string Папки_обмена => Get("Папки_обмена");
        public static string Подробнее => Get("Подробнее");
        public static string Подробнее_об_обновлении => Get("Подробнее_об_обновлении");
        public static string Поиск_серверов_ZalvaVik => Get("Поиск_серверов_ZalvaVik");
        public static string Порт_сервера_данных => Get("Порт_сервера_данных");
        public static string Порт_сервера_печати => Get("Порт_сервера_печати");
        public static string Править_конфигурацию => Get("Править_конфигурацию");
        public static string Приложение => Get("Приложение");
        public static string Проверить => Get("Проверить");
        public static string Продлить_подписку => Get("Продлить_подписку");
        public static string Прямой_обмен => Get("Прямой_обмен");
        public static string Рабочий_каталог => Get("Рабочий_каталог");
        public static string Распаковка_файлов => Get("Распаковка_файлов");
        public static string Редактирование_настроек_базы_д => Get("Редактирование_настроек_базы_д");
        public static string Редактирование_настроек_базы_д0 => Get("Редактирование_настроек_базы_д0");
        public static string Режим_работы => Get("Режим_работы");
        public static string Сделать_бэкап_текущих_файлов_б => Get("Сделать_бэкап_текущих_файлов_б");
        public static string Сделать_бэкап_текущих_файлов_б0 => Get("Сделать_бэкап_текущих_файлов_б0");
        public static string Сервер => Get("Сервер");
        public static string Сервер_печати_используется => Get("Сервер_печати_используется");
        public static string Серверное_имя_базы_данных => Get("Серверное_имя_базы_данных");
        public static string Серверный_идентификатор => Get("Серверный_идентификатор");
        public static string Сертификат => Get("Сертификат");
        public static string Скачивание_платформы => Get("Скачивание_платформы");
        public static string Создать_новую_базу_данных_по_ш => Get("Создать_новую_базу_данных_по_ш");
        public static string Список_изменений => Get("Список_изменений");
        public static string Список_изменений0 => Get("Список_изменений0");
        public static string Список_изменений1 => Get("Список_изменений1");
        public static string Срок_подписки_истек => Get("Срок_подписки_истек");
        public static string Срок_подписки_на_обновления_ис0 => Get("Срок_подписки_на_обновления_ис0");
        public static string Срок_подписки_на_обновления_истекает => Get("Срок_подписки_на_обновления_истекает");
        public static string Ссылка_для_ручного_скачивания => Get("Ссылка_для_ручного_скачивания");
        public static string Строка_подключения => Get("Строка_подключения");
        public static string Текущая_версия => Get("Текущая_версия");
        public static string Удалить => Get("Удалить");
        public static string Установить => Get("Установить");
        public static string Установить_на_ТСД => Get("Установить_на_ТСД");
    }
}
