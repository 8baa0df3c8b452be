namespace ZalvaVikUpdater.Properties {
/// <summary>
///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
/// </summary>
// Этот класс был автоматически создан генератором классов StronglyTypedResourceBuilder
// с помощью такого средства, как ResGen или Visual Studio.
// Чтобы добавить или удалить член, измените файл ресурса ResX и снова запустите ResGen
// с параметром /str или перестройте свой проект VS.
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
public class Resources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources() {
    }
    
    /// <summary>
    ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalvaVikUpdater.Properties.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    /// <summary>
    ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
    ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на База данных.
    /// </summary>
    public static string База_данных {
        get {
            return ResourceManager.GetString("База_данных", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Вам доступна версия платформы .
    /// </summary>
    public static string Вам_доступна_версия_платформы_ {
        get {
            return ResourceManager.GetString("Вам_доступна_версия_платформы_", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Вы можете перейти на улучшенную версию .
    /// </summary>
    public static string Вы_можете_перейти_на_улучшенну {
        get {
            return ResourceManager.GetString("Вы_можете_перейти_на_улучшенну", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Выберите шаблон приложения для .
    /// </summary>
    public static string Выберите_шаблон_приложения_для {
        get {
            return ResourceManager.GetString("Выберите_шаблон_приложения_для", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на для .NET 3.5.
    /// </summary>
    public static string для_NET_3_5 {
        get {
            return ResourceManager.GetString("для_NET_3_5", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на для .NET 4.6.
    /// </summary>
    public static string для_NET_4_6 {
        get {
            return ResourceManager.GetString("для_NET_4_6", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Доступно для скачивания обновление платформы ZalvaVik. Рекомендуем обязательно обновиться – это важно для Вашей безопасности при получении данных из сети интернет, а также позволит запускать логистический сервис с планшетов и ПК. Вам придётся вновь скачать API ключи.
    /// </summary>
    public static string Доступно_для_скачивания_обновл {
        get {
            return ResourceManager.GetString("Доступно_для_скачивания_обновл", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Доступно для скачивания обновление платформы ZalvaVik. Рекомендуем обязательно обновиться – это важно для Вашей безопасности при получении данных из сети интернет, а также позволит запускать логистический сервис с планшетов и ПК. Вам придётся вновь скачать API ключи.
    ///
    ///.
    /// </summary>
    public static string Доступно_для_скачивания_обновл0 {
        get {
            return ResourceManager.GetString("Доступно_для_скачивания_обновл0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Загрузка ZalvaVik.
    /// </summary>
    public static string Загрузка_ZalvaVik {
        get {
            return ResourceManager.GetString("Загрузка_ZalvaVik", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Истёк срок подписки на обновления
    ///
    ///Продлить сейчас?.
    /// </summary>
    public static string Истёк_срок_подписки_на_обновле {
        get {
            return ResourceManager.GetString("Истёк_срок_подписки_на_обновле", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Новая версия .
    /// </summary>
    public static string Новая_версия {
        get {
            return ResourceManager.GetString("Новая_версия", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Новое в ZalvaVik.
    /// </summary>
    public static string Новое_в_ZalvaVik {
        get {
            return ResourceManager.GetString("Новое_в_ZalvaVik", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновить.
    /// </summary>
    public static string Обновить {
        get {
            return ResourceManager.GetString("Обновить", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновить до Net 4.6.1?.
    /// </summary>
    public static string Обновить_до_Net_4_6_1 {
        get {
            return ResourceManager.GetString("Обновить_до_Net_4_6_1", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновить .
    /// </summary>
    public static string Обновить0 {
        get {
            return ResourceManager.GetString("Обновить0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновить .
    /// </summary>
    public static string Обновить1 {
        get {
            return ResourceManager.GetString("Обновить1", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновить...
    /// </summary>
    public static string Обновить2 {
        get {
            return ResourceManager.GetString("Обновить2", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновление базы данных ZalvaVik.
    /// </summary>
    public static string Обновление_базы_данных_Mobile_ {
        get {
            return ResourceManager.GetString("Обновление_базы_данных_Mobile_", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновления продуктов Selrolin.
    /// </summary>
    public static string Обновления_продуктов_Selrolin {
        get {
            return ResourceManager.GetString("Обновления_продуктов_Selrolin", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на от.
    /// </summary>
    public static string от {
        get {
            return ResourceManager.GetString("от", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на от .
    /// </summary>
    public static string от0 {
        get {
            return ResourceManager.GetString("от0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на от .
    /// </summary>
    public static string от1 {
        get {
            return ResourceManager.GetString("от1", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на от .
    /// </summary>
    public static string от2 {
        get {
            return ResourceManager.GetString("от2", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Отмена.
    /// </summary>
    public static string Отмена0 {
        get {
            return ResourceManager.GetString("Отмена0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Отменить.
    /// </summary>
    public static string Отменить {
        get {
            return ResourceManager.GetString("Отменить", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Подробнее....
    /// </summary>
    public static string Подробнее {
        get {
            return ResourceManager.GetString("Подробнее", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Поиск серверов ZalvaVik.
    /// </summary>
    public static string Поиск_серверов_ZalvaVik {
        get {
            return ResourceManager.GetString("Поиск_серверов_ZalvaVik", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Поиск серверов ZalvaVik...
    /// </summary>
    public static string Поиск_серверов_Mobile_SMARTS0 {
        get {
            return ResourceManager.GetString("Поиск_серверов_Mobile_SMARTS0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Посмотреть список изменений.
    /// </summary>
    public static string Посмотреть_список_изменений {
        get {
            return ResourceManager.GetString("Посмотреть_список_изменений", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Приложение.
    /// </summary>
    public static string Приложение {
        get {
            return ResourceManager.GetString("Приложение", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Сделать бэкап текущих файлов БД перед?.
    /// </summary>
    public static string Сделать_бэкап_текущих_файлов_б {
        get {
            return ResourceManager.GetString("Сделать_бэкап_текущих_файлов_б", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Сделать бэкап текущих файлов БД перед обновлением?.
    /// </summary>
    public static string Сделать_бэкап_текущих_файлов_б0 {
        get {
            return ResourceManager.GetString("Сделать_бэкап_текущих_файлов_б0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Скачивание платформы .
    /// </summary>
    public static string Скачивание_платформы {
        get {
            return ResourceManager.GetString("Скачивание_платформы", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Скачивание платформы .
    /// </summary>
    public static string Скачивание_платформы0 {
        get {
            return ResourceManager.GetString("Скачивание_платформы0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Скачивание платформы .
    /// </summary>
    public static string Скачивание_платформы1 {
        get {
            return ResourceManager.GetString("Скачивание_платформы1", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Список изменений.
    /// </summary>
    public static string Список_изменений {
        get {
            return ResourceManager.GetString("Список_изменений", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Список изменений:.
    /// </summary>
    public static string Список_изменений0 {
        get {
            return ResourceManager.GetString("Список_изменений0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Ссылка для ручного скачивания.
    /// </summary>
    public static string Ссылка_для_ручного_скачивания {
        get {
            return ResourceManager.GetString("Ссылка_для_ручного_скачивания", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Ссылка для ручного скачивания .
    /// </summary>
    public static string Ссылка_для_ручного_скачивания0 {
        get {
            return ResourceManager.GetString("Ссылка_для_ручного_скачивания0", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Текущая версия.
    /// </summary>
    public static string Текущая_версия {
        get {
            return ResourceManager.GetString("Текущая_версия", resourceCulture);
        }
    }
}
}
