namespace ZalvaVikUpdater.Multilang {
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
public class MultiLang {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal MultiLang() {
    }
    
    /// <summary>
    ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalvaVikUpdater.MultiLang", typeof(MultiLang).Assembly);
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
    ///   Ищет локализованную строку, похожую на Не удалось опубликовать обновления на
    ///рабочем столе.
    ///Проверьте указанные ссылки клиентов...
    ///
    ///.
    /// </summary>
    public static string _AVPHdQ_48 {
        get {
            return ResourceManager.GetString("_AVPHdQ-48", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновления ZalvaVik опубликованы на рабочем столе....
    /// </summary>
    public static string _AVPHeA_49 {
        get {
            return ResourceManager.GetString("_AVPHeA-49", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Время загрузки лицензий истекло!
    ///Пометки завершенных загрузок в SQL не совпадают с таблицей регистраций!
    ///НЕОБХОДИМО загрузить обновления лицензий...
    ///
    ///.
    /// </summary>
    public static string _AVPIVg_76 {
        get {
            return ResourceManager.GetString("_AVPIVg-76", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Лицензии используемых SDK устарели, нужно обновить их перед загрузкой: .
    /// </summary>
    public static string _AVPIWA_77 {
        get {
            return ResourceManager.GetString("_AVPIWA-77", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Для действия {0} требуется загрузить лицензии:
    ///.
    /// </summary>
    public static string _AVPIXA_78 {
        get {
            return ResourceManager.GetString("_AVPIXA-78", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Лицензии не загружены! .
    /// </summary>
    public static string _AVPIXg_79 {
        get {
            return ResourceManager.GetString("_AVPIXg-79", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Проинициализирован. Выполняется запуск агента рассылки.
    ///{0}
    ///Подождите, до запуска агента могут пройти до 20 сек..
    /// </summary>
    public static string _AVPJeg_118 {
        get {
            return ResourceManager.GetString("_AVPJeg-118", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Компонент обновлений пытается получить список обновлений
    ///платформы с сервера обновлений
    ///
    ///Пожалуйста, убедитесь, что в настройках подключения к сети Интернет
    ///не указаны параметры прокси сервера.
    ///.
    /// </summary>
    public static string _AVTP4A_1 {
        get {
            return ResourceManager.GetString("_AVTP4A-1", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Невозможно изменить имя файла на внутренне используемое {0}&apos;==&gt;&apos;{1}&apos;
    ///тк файл занят текущей версией платформы..
    /// </summary>
    public static string _AVTP4A_10 {
        get {
            return ResourceManager.GetString("_AVTP4A-10", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Начат сбор списка обновлений доступных для:
    ///{0}.
    /// </summary>
    public static string _AVTP4A_11 {
        get {
            return ResourceManager.GetString("_AVTP4A-11", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Список обновлений доступных для {0} получен, среди них найдена новая версия {1}.
    /// </summary>
    public static string _AVTP4A_12 {
        get {
            return ResourceManager.GetString("_AVTP4A-12", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Начата загрузка обновления платформы:
    ///{0}.
    /// </summary>
    public static string _AVTP4A_13 {
        get {
            return ResourceManager.GetString("_AVTP4A-13", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Завершена загрузка обновления платформы:
    ///{0}.
    /// </summary>
    public static string _AVTP4A_14 {
        get {
            return ResourceManager.GetString("_AVTP4A-14", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновление платформы ZalvaVik {0} загружено успешно.
    /// </summary>
    public static string _AVTP4A_15 {
        get {
            return ResourceManager.GetString("_AVTP4A-15", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Зафиксирована ошибка обновления платформы:
    ///{0}.
    /// </summary>
    public static string _AVTP4A_2 {
        get {
            return ResourceManager.GetString("_AVTP4A-2", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Список обновлений доступных для {0}, получен не содержит новых версий или не содержит совместимых версий платформы.
    /// </summary>
    public static string _AVTP4A_3 {
        get {
            return ResourceManager.GetString("_AVTP4A-3", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Невозможно запустить установку обновлений.
    ///{0}.
    /// </summary>
    public static string _AVTP4A_4 {
        get {
            return ResourceManager.GetString("_AVTP4A-4", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Невозможно выполнить обновление платформы, тк получено ошибочное описание обновления.
    ///Перезапустите приложение.
    ///{0}.
    /// </summary>
    public static string _AVTP4A_5 {
        get {
            return ResourceManager.GetString("_AVTP4A-5", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Файл описания: {0}.
    /// </summary>
    public static string _AVTP4A_6 {
        get {
            return ResourceManager.GetString("_AVTP4A-6", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Получен список обновлений: {0}.
    /// </summary>
    public static string _AVTP4A_7 {
        get {
            return ResourceManager.GetString("_AVTP4A-7", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Запущена проверка доступных обновлений для {0}.
    /// </summary>
    public static string _AVTP4A_8 {
        get {
            return ResourceManager.GetString("_AVTP4A-8", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Невозможно запустить установку обновлений платформы, поскольку в логике обновлений платформы какой-то сбой.
    ///Перезапустите ZalvaVik и попробуйте снова..
    /// </summary>
    public static string _AVTP4A_9 {
        get {
            return ResourceManager.GetString("_AVTP4A-9", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновления платформы:
    ///загружены успешно.
    ///Сбор списка обновлений: {0}
    ///Перезапустите ZalvaVik, чтобы начать процедуру обновления системной платформы.
    ///После перезапуска приложения указанные версии будут установлены автоматически или будет предложено выполнить диалоги установки вручную..
    /// </summary>
    public static string _AVTPJQ_460 {
        get {
            return ResourceManager.GetString("_AVTPJQ-460", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Создается резервная копия базы данных ZalvaVik на сервере MS SQL..
    /// </summary>
    public static string _AVTPRA_462 {
        get {
            return ResourceManager.GetString("_AVTPRA-462", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Для проведения обновления необходимо остановить сервер ZalvaVik.
    ///
    ///После обновления структуры базы данных список подключенных клиентов будет потерян, и клиентам потребуется переподключиться к работающему серверу после завершения обновления..
    /// </summary>
    public static string _AVTPSg_463 {
        get {
            return ResourceManager.GetString("_AVTPSg-463", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Перезапустите ZalvaVik на этом устройстве и подключитесь к серверу снова..
    /// </summary>
    public static string _AVTPTQ_464 {
        get {
            return ResourceManager.GetString("_AVTPTQ-464", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на База данных обновлена на сервере MS SQL до актуальной версии..
    /// </summary>
    public static string _AVTPUA_465 {
        get {
            return ResourceManager.GetString("_AVTPUA-465", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Создана резервная копия базы данных ZalvaVik в файле {0}..
    /// </summary>
    public static string _AVTPUQ_466 {
        get {
            return ResourceManager.GetString("_AVTPUQ-466", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновление ZalvaVik.
    /// </summary>
    public static string _AVTQ0g_38 {
        get {
            return ResourceManager.GetString("_AVTQ0g-38", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Установка/обновление упакованных имен таблиц {0}.
    /// </summary>
    public static string _AVTQ1Q_39 {
        get {
            return ResourceManager.GetString("_AVTQ1Q-39", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Установка объекта {0}.
    /// </summary>
    public static string _AVTQPg_29 {
        get {
            return ResourceManager.GetString("_AVTQPg-29", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на , версия {0},
    ///{1}.
    /// </summary>
    public static string _AVTQQA_30 {
        get {
            return ResourceManager.GetString("_AVTQQA-30", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на получить обновления.
    /// </summary>
    public static string _AVTQQQ_31 {
        get {
            return ResourceManager.GetString("_AVTQQQ-31", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновлены функции для сопряжения пакетов.
    /// </summary>
    public static string _AVTQrA_32 {
        get {
            return ResourceManager.GetString("_AVTQrA-32", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновлено ядро системы ZalvaVik.
    /// </summary>
    public static string _AVTQsw_33 {
        get {
            return ResourceManager.GetString("_AVTQsw-33", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновлен интерфейс ZalvaVik.
    /// </summary>
    public static string _AVTQtw_34 {
        get {
            return ResourceManager.GetString("_AVTQtw-34", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Не удалось инициализировать объект обновлений во время вызова {0}.
    ///MobileUpdateTool.MobileUpdate={1}.
    /// </summary>
    public static string _AVTQwg_35 {
        get {
            return ResourceManager.GetString("_AVTQwg-35", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Отказано в доступе к каталогу {0},
    ///необходимо выдать полные права доступа к указанному каталогу для пользователя [s]{1}-{2}[/s].
    /// </summary>
    public static string _AVTQzg_37 {
        get {
            return ResourceManager.GetString("_AVTQzg-37", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Проверяем обновления платформы.
    /// </summary>
    public static string _AVTQzQ_36 {
        get {
            return ResourceManager.GetString("_AVTQzQ-36", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Модуль обновления платформы ZalvaVik.
    /// </summary>
    public static string _AVTU0A_40 {
        get {
            return ResourceManager.GetString("_AVTU0A-40", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Доступно обновление с версии {0} до версии: {1}
    ///{2}
    ///.
    /// </summary>
    public static string _AVTU0g_41 {
        get {
            return ResourceManager.GetString("_AVTU0g-41", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Для вашей платформы обновлений не найдено.
    /// </summary>
    public static string _AVTU0w_42 {
        get {
            return ResourceManager.GetString("_AVTU0w-42", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на {0} обновлений.
    ///С новой структурой данных доступ по старым API ключам будет
    ///отключен. Вам придется перезагрузить свои 
    ///лицензионные ключи или использовать в приложениях новые..
    /// </summary>
    public static string _AVTU1A_43 {
        get {
            return ResourceManager.GetString("_AVTU1A-43", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Доступно обновление!.
    /// </summary>
    public static string _AVTU1Q_44 {
        get {
            return ResourceManager.GetString("_AVTU1Q-44", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Элемент {0} пуст или не найден в указанной папке {1}.
    ///.
    /// </summary>
    public static string _AVTVfg_48 {
        get {
            return ResourceManager.GetString("_AVTVfg-48", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на в формируемом Install-пакете.
    /// </summary>
    public static string _AVTVhA_49 {
        get {
            return ResourceManager.GetString("_AVTVhA-49", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на , даже если они не вошли в Install пакет.
    /// </summary>
    public static string _AVTVHQ_45 {
        get {
            return ResourceManager.GetString("_AVTVHQ-45", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновление сгенерированного пакета из указанной папки.
    /// </summary>
    public static string _AVTVhQ_50 {
        get {
            return ResourceManager.GetString("_AVTVhQ-50", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Начало формирования пакета обновлений для {0}.
    /// </summary>
    public static string _AVTVjg_51 {
        get {
            return ResourceManager.GetString("_AVTVjg-51", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновление всех файлов указанное как критичное.
    /// </summary>
    public static string _AVTVOg_46 {
        get {
            return ResourceManager.GetString("_AVTVOg-46", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на и прочих некритичных для пакета.
    /// </summary>
    public static string _AVTVPQ_47 {
        get {
            return ResourceManager.GetString("_AVTVPQ-47", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Пакет обновлений для {0} сформирован успешно в выбранной папке.
    /// </summary>
    public static string _AVTWEQ_52 {
        get {
            return ResourceManager.GetString("_AVTWEQ-52", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Finish в папке {0}
    ///.
    /// </summary>
    public static string _AVTWIA_53 {
        get {
            return ResourceManager.GetString("_AVTWIA-53", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Информация об обновлении для указанной платформы не загружено, необходимо сформировать пакет вручную.
    /// </summary>
    public static string _AVTWJA_54 {
        get {
            return ResourceManager.GetString("_AVTWJA-54", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Проверка соответствия списка файлов информации об обновлении указанной платформы и текущему состоянию файлов платформы.
    /// </summary>
    public static string _AVTWJg_55 {
        get {
            return ResourceManager.GetString("_AVTWJg-55", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Не задана папка с файлами платформы для указанной платформы, проверьте конфигурацию платформ.
    /// </summary>
    public static string _AVTWKQ_56 {
        get {
            return ResourceManager.GetString("_AVTWKQ-56", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Количество файлов с информацией об обновлении и количество фактических файлов платформы не совпадают.
    ///.
    /// </summary>
    public static string _AVTWQA_57 {
        get {
            return ResourceManager.GetString("_AVTWQA-57", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Выполняю проверку количества файлов по списку обновления и непосредственно в папке платформы. Подождите....
    /// </summary>
    public static string _AVTWRw_58 {
        get {
            return ResourceManager.GetString("_AVTWRw-58", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Формируем пакет обновлений ZalvaVik....
    /// </summary>
    public static string _AVTWUQ_59 {
        get {
            return ResourceManager.GetString("_AVTWUQ-59", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Network error....
    /// </summary>
    public static string _AVTWVQ_60 {
        get {
            return ResourceManager.GetString("_AVTWVQ-60", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновление программного модуля активировано....
    /// </summary>
    public static string _AVTWXQ_61 {
        get {
            return ResourceManager.GetString("_AVTWXQ-61", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Обновление платформы ZalvaVik.
    /// </summary>
    public static string _AXBb6Q_62 {
        get {
            return ResourceManager.GetString("_AXBb6Q-62", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Длительность работы истекла, ссылка на ресурс загрузки не выдана.
    ///.
    /// </summary>
    public static string _BErcCw_63 {
        get {
            return ResourceManager.GetString("_BErcCw-63", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Достигнуто ограничение на количество использований лицензии загрузки, ссылка на ресурс загрузки не выдана.
    ///.
    /// </summary>
    public static string _BErcDw_64 {
        get {
            return ResourceManager.GetString("_BErcDw-64", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Время действия ключа доступа истекло, не удается выдать ссылку на скачивание....
    /// </summary>
    public static string _BErcFA_65 {
        get {
            return ResourceManager.GetString("_BErcFA-65", resourceCulture);
        }
    }
    
    /// <summary>
    ///   Ищет локализованную строку, похожую на Ключ доступа {0} не найден.
    ///.
    /// </summary>
    public static string _BErehA_66 {
        get {
            return ResourceManager.GetString("_BErehA-66", resourceCulture);
        }
    }
}
}
