namespace Alnotor.ZalvaVik.ServerAdmin.Properties {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически с помощью StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alnotor.ZalvaVik.ServerAdmin.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Cохранять заголовок входящего запроса.
        /// </summary>
        public static string Cохранять_заголовок_входящего_ {
            get {
                return ResourceManager.GetString("Cохранять_заголовок_входящего_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cохранять заголовок ответа.
        /// </summary>
        public static string Cохранять_заголовок_ответа {
            get {
                return ResourceManager.GetString("Cохранять_заголовок_ответа", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cохранять объемные пакеты в файлах /BigPackages.
        /// </summary>
        public static string Cохранять_объемные_пакеты_в_фа {
            get {
                return ResourceManager.GetString("Cохранять_объемные_пакеты_в_фа", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cохранять тело входящего запроса.
        /// </summary>
        public static string Cохранять_тело_входящего_запро {
            get {
                return ResourceManager.GetString("Cохранять_тело_входящего_запро", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cохранять тело ответа.
        /// </summary>
        public static string Cохранять_тело_ответа {
            get {
                return ResourceManager.GetString("Cохранять_тело_ответа", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип фильтра.
        /// </summary>
        public static string FilterType {
            get {
                return ResourceManager.GetString("FilterType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Протокол HTTP.
        /// </summary>
        public static string HTTP {
            get {
                return ResourceManager.GetString("HTTP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Протокол HTTPS.
        /// </summary>
        public static string HTTPS {
            get {
                return ResourceManager.GetString("HTTPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В machine.config раздел system.web не содержит секцию httpRuntime, механизмы, использующие пулинг потоков, могут работать нестабильно.
        /// </summary>
        public static string machine_config_раздел_system_w {
            get {
                return ResourceManager.GetString("machine_config_раздел_system_w", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Администрирование сервера ZalvaVik.
        /// </summary>
        public static string Администрирование_сервера_Mobi {
            get {
                return ResourceManager.GetString("Администрирование_сервера_Mobi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес.
        /// </summary>
        public static string Адрес {
            get {
                return ResourceManager.GetString("Адрес", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес.
        /// </summary>
        public static string Адрес0 {
            get {
                return ResourceManager.GetString("Адрес0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес.
        /// </summary>
        public static string Адрес1 {
            get {
                return ResourceManager.GetString("Адрес1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В ряде случаев, например для сервера печати, для упрощения диагностики проблем, рекомендуется увеличить минимальное количество выполняющихся потоков для синхронных задач.
        /// </summary>
        public static string В_ряде_случаев_например_для_се {
            get {
                return ResourceManager.GetString("В_ряде_случаев_например_для_се", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вести лог вызовов.
        /// </summary>
        public static string Вести_лог_вызовов {
            get {
                return ResourceManager.GetString("Вести_лог_вызовов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить.
        /// </summary>
        public static string Включить {
            get {
                return ResourceManager.GetString("Включить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить автоматическое получение сертификатов с сервера EDNA.
        /// </summary>
        public static string Включить_автоматическое_получе {
            get {
                return ResourceManager.GetString("Включить_автоматическое_получе", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить отладку серверных операций.
        /// </summary>
        public static string Включить_отладку_серверных_опе {
            get {
                return ResourceManager.GetString("Включить_отладку_серверных_опе", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внешний адрес для QR кода.
        /// </summary>
        public static string Внешний_адрес_для_QR_кода {
            get {
                return ResourceManager.GetString("Внешний_адрес_для_QR_кода", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ: Включение необходимо только при отладке обменов с сервером. Пока данный параметр включен сервер будет перезагружать по одному документу на каждый запрос.
        /// </summary>
        public static string ВНИМАНИЕ_Включение_необходимо_ {
            get {
                return ResourceManager.GetString("ВНИМАНИЕ_Включение_необходимо_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ: Данный параметр использует отладочные возможности Mono и может быть нестабильным..
        /// </summary>
        public static string ВНИМАНИЕ_Данный_параметр_испол {
            get {
                return ResourceManager.GetString("ВНИМАНИЕ_Данный_параметр_испол", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ: Данный параметр использует отладочные возможности Mono и может быть нестабильным..
        /// </summary>
        public static string ВНИМАНИЕ_Данный_параметр_испол0 {
            get {
                return ResourceManager.GetString("ВНИМАНИЕ_Данный_параметр_испол0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ: Данный параметр использует отладочные возможности Mono и может быть нестабильным.
        /// </summary>
        public static string ВНИМАНИЕ_Данный_параметр_испол1 {
            get {
                return ResourceManager.GetString("ВНИМАНИЕ_Данный_параметр_испол1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ: Отладочный механизм заставляет сервера дожидаться подключения отладчика и создает дополнительные накладные расходы при любом обращении к веб-сервису. Рекомендуется выключать данный параметр при работе сервера в штатном режиме..
        /// </summary>
        public static string ВНИМАНИЕ_Отладочный_механизм_З {
            get {
                return ResourceManager.GetString("ВНИМАНИЕ_Отладочный_механизм_З", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ: Отладочный механизм работает только с сервером печати. Работа этого механизма полностью аналогична работе на боевом окружении..
        /// </summary>
        public static string ВНИМАНИЕ_Отладочный_механизм_Р {
            get {
                return ResourceManager.GetString("ВНИМАНИЕ_Отладочный_механизм_Р", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ: Рекомендуется включать только тогда, когда сервер не справляется с количеством запросов. При включенной опции потребление ресурсов памяти увеличивается на постоянную величину - так как сервер делает резервирование памяти под свои структуры.
        /// </summary>
        public static string ВНИМАНИЕ_Рекомендуется_включат {
            get {
                return ResourceManager.GetString("ВНИМАНИЕ_Рекомендуется_включат", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы можете скрыть список баз, если он не нужен клиентам, или экспоит информацию о конфигурации сервера.
        /// </summary>
        public static string Вы_можете_скрыть_список_баз_ес {
            get {
                return ResourceManager.GetString("Вы_можете_скрыть_список_баз_ес", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Делать бэкапы документов.
        /// </summary>
        public static string Делать_бэкапы_документов {
            get {
                return ResourceManager.GetString("Делать_бэкапы_документов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детализация.
        /// </summary>
        public static string Детализация {
            get {
                return ResourceManager.GetString("Детализация", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диагностика длительной обработки.
        /// </summary>
        public static string Диагностика_длительной_обработ {
            get {
                return ResourceManager.GetString("Диагностика_длительной_обработ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диагностика и исправление проблем с правами на папки данных. Сразу после установки рекомендуют запустить данную утилиту..
        /// </summary>
        public static string Диагностика_и_исправление_проб {
            get {
                return ResourceManager.GetString("Диагностика_и_исправление_проб", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить.
        /// </summary>
        public static string Добавить {
            get {
                return ResourceManager.GetString("Добавить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить фильтр.
        /// </summary>
        public static string Добавить_фильтр {
            get {
                return ResourceManager.GetString("Добавить_фильтр", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на документов.
        /// </summary>
        public static string документов {
            get {
                return ResourceManager.GetString("документов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Документы в памяти.
        /// </summary>
        public static string Документы_в_памяти {
            get {
                return ResourceManager.GetString("Документы_в_памяти", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дополнительно.
        /// </summary>
        public static string Дополнительно {
            get {
                return ResourceManager.GetString("Дополнительно", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Если опция включена, рекомендуется устанавливать больше 20, так как синхронный поток на время обработки будет занят подготовкой бэкапов для вновь загружаемых клиентами документов (если бэкапы вообще не хранятся в памяти)..
        /// </summary>
        public static string Если_опция_включена_рекомендуе {
            get {
                return ResourceManager.GetString("Если_опция_включена_рекомендуе", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Если опция включена, то сервер не будет хранить бэкапы документов в памяти - будет их выгружать сразу в папку /Backups.
        /// </summary>
        public static string Если_опция_включена_то_сервер_ {
            get {
                return ResourceManager.GetString("Если_опция_включена_то_сервер_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Если опция включена, то сервер не будет хранить бэкапы документов в памяти - будет их выгружать сразу в папку /Backups.
        /// </summary>
        public static string Если_опция_включена_то_сервер_0 {
            get {
                return ResourceManager.GetString("Если_опция_включена_то_сервер_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Журналирование.
        /// </summary>
        public static string Журналирование {
            get {
                return ResourceManager.GetString("Журналирование", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задает максимальное число потоков ввода-вывода, которые могут быть в памяти. Если одновременно нагрузка на сервер высокая - величину этого параметра рекомендуется увеличить. Используйте счетчики производительности Мобильных SMARTS для мониторинга потребления ресурсов сервера в течение дня.
        /// </summary>
        public static string Задает_максимальное_число_пото {
            get {
                return ResourceManager.GetString("Задает_максимальное_число_пото", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задает максимальное число потоков ввода-вывода, которые могут быть в памяти. Если одновременно нагрузка на сервер высокая - величину этого параметра рекомендуется увеличить. Используйте счетчики производительности Мобильных SMARTS для мониторинга потребления ресурсов сервера в течение дня.
        /// </summary>
        public static string Задает_максимальное_число_пото0 {
            get {
                return ResourceManager.GetString("Задает_максимальное_число_пото0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задает минимальное число доступных для запросов свободных потоков ввода-вывода. Этот параметр помогает справиться с серверов с пиковой нагрузкой, рекомендуется увеличить, если в пиковое время нагрузка на сервер Мобильных SMARTS высокая.
        /// </summary>
        public static string Задает_минимальное_число_досту {
            get {
                return ResourceManager.GetString("Задает_минимальное_число_досту", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Задает минимальное число доступных для запросов свободных потоков ввода-вывода. Этот параметр помогает справиться с серверов с пиковой нагрузкой, рекомендуется увеличить, если в пиковое время нагрузка на сервер Мобильных SMARTS высокая.
        /// </summary>
        public static string Задает_минимальное_число_досту0 {
            get {
                return ResourceManager.GetString("Задает_минимальное_число_досту0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запросы.
        /// </summary>
        public static string Запросы {
            get {
                return ResourceManager.GetString("Запросы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запустить сервер данных.
        /// </summary>
        public static string Запустить_сервер_данных {
            get {
                return ResourceManager.GetString("Запустить_сервер_данных", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запустить сервер печати.
        /// </summary>
        public static string Запустить_сервер_печати {
            get {
                return ResourceManager.GetString("Запустить_сервер_печати", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запустить службу.
        /// </summary>
        public static string Запустить_службу {
            get {
                return ResourceManager.GetString("Запустить_службу", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на или.
        /// </summary>
        public static string или {
            get {
                return ResourceManager.GetString("или", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя базы.
        /// </summary>
        public static string Имя_базы {
            get {
                return ResourceManager.GetString("Имя_базы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя.
        /// </summary>
        public static string Имя_пользователя {
            get {
                return ResourceManager.GetString("Имя_пользователя", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Инициализировать подключения к служебным базам данных на старте.
        /// </summary>
        public static string Инициализировать_подключения_к {
            get {
                return ResourceManager.GetString("Инициализировать_подключения_к", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исключить.
        /// </summary>
        public static string Исключить {
            get {
                return ResourceManager.GetString("Исключить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использовать общий сервер.
        /// </summary>
        public static string Использовать_общий_сервер {
            get {
                return ResourceManager.GetString("Использовать_общий_сервер", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Используется сервер.
        /// </summary>
        public static string Используется_сервер {
            get {
                return ResourceManager.GetString("Используется_сервер", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальное количество дампов.
        /// </summary>
        public static string Максимальное_количество_дампов {
            get {
                return ResourceManager.GetString("Максимальное_количество_дампов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальное число секунд обработки одной задачи.
        /// </summary>
        public static string Максимальное_число_секунд_обра {
            get {
                return ResourceManager.GetString("Максимальное_число_секунд_обра", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Минимальный.
        /// </summary>
        public static string Минимальный {
            get {
                return ResourceManager.GetString("Минимальный", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мс.
        /// </summary>
        public static string мс {
            get {
                return ResourceManager.GetString("мс", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мс.
        /// </summary>
        public static string мс0 {
            get {
                return ResourceManager.GetString("мс0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на мс.
        /// </summary>
        public static string мс1 {
            get {
                return ResourceManager.GetString("мс1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На мобильных устройствах Windows CE .NET фреймворка 3.5 бэкапы всегда выгружются на сервер.
        /// </summary>
        public static string На_мобильных_устройствах_Windo {
            get {
                return ResourceManager.GetString("На_мобильных_устройствах_Windo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройка журналирования.
        /// </summary>
        public static string Настройка_журналирования {
            get {
                return ResourceManager.GetString("Настройка_журналирования", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройка журналирования.
        /// </summary>
        public static string Настройка_журналирования0 {
            get {
                return ResourceManager.GetString("Настройка_журналирования0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки.
        /// </summary>
        public static string Настройки {
            get {
                return ResourceManager.GetString("Настройки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки.
        /// </summary>
        public static string Настройки0 {
            get {
                return ResourceManager.GetString("Настройки0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настроить.
        /// </summary>
        public static string Настроить {
            get {
                return ResourceManager.GetString("Настроить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на недоступно переустановите приложение..
        /// </summary>
        public static string недоступно_переустановите_прил {
            get {
                return ResourceManager.GetString("недоступно_переустановите_прил", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обмен сервера с клиентами.
        /// </summary>
        public static string Обмен_сервера_с_клиентами {
            get {
                return ResourceManager.GetString("Обмен_сервера_с_клиентами", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Общее число потоков ввода-вывода, которые могут быть как выполняющимися, так и запрошенными, знечение должно быть не меньше чем суммарное число работающих служб..
        /// </summary>
        public static string Общее_число_потоков_ввода_выво {
            get {
                return ResourceManager.GetString("Общее_число_потоков_ввода_выво", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Общее число потоков не будет превышено никогда.
        /// </summary>
        public static string Общее_число_потоков_не_будет_п {
            get {
                return ResourceManager.GetString("Общее_число_потоков_не_будет_п", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на одновременных запросов.
        /// </summary>
        public static string одновременных_запросов {
            get {
                return ResourceManager.GetString("одновременных_запросов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ок.
        /// </summary>
        public static string Ок {
            get {
                return ResourceManager.GetString("Ок", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановить сервер данных.
        /// </summary>
        public static string Остановить_сервер_данных {
            get {
                return ResourceManager.GetString("Остановить_сервер_данных", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановить сервер печати.
        /// </summary>
        public static string Остановить_сервер_печати {
            get {
                return ResourceManager.GetString("Остановить_сервер_печати", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановить службу.
        /// </summary>
        public static string Остановить_службу {
            get {
                return ResourceManager.GetString("Остановить_службу", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть папку с бэкапами.
        /// </summary>
        public static string Открыть_папку_с_бэкапами {
            get {
                return ResourceManager.GetString("Открыть_папку_с_бэкапами", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть файл лога.
        /// </summary>
        public static string Открыть_файл_лога {
            get {
                return ResourceManager.GetString("Открыть_файл_лога", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть файл лога.
        /// </summary>
        public static string Открыть_файл_лога0 {
            get {
                return ResourceManager.GetString("Открыть_файл_лога0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть файл лога &quot;как есть&quot;.
        /// </summary>
        public static string Открыть_файл_лога1 {
            get {
                return ResourceManager.GetString("Открыть_файл_лога1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отладка.
        /// </summary>
        public static string Отладка {
            get {
                return ResourceManager.GetString("Отладка", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отладка без процедуры обмена.
        /// </summary>
        public static string Отладка_без_процедуры_обмена {
            get {
                return ResourceManager.GetString("Отладка_без_процедуры_обмена", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string Отмена {
            get {
                return ResourceManager.GetString("Отмена", resourceCulture);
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
        ///   Ищет локализованную строку, похожую на Отменить изменения.
        /// </summary>
        public static string Отменить_изменения {
            get {
                return ResourceManager.GetString("Отменить_изменения", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отменить изменения.
        /// </summary>
        public static string Отменить_изменения0 {
            get {
                return ResourceManager.GetString("Отменить_изменения0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отображаемое имя при подключении к серверу.
        /// </summary>
        public static string Отображаемое_имя_при_подключен {
            get {
                return ResourceManager.GetString("Отображаемое_имя_при_подключен", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправляется документов за один запрос.
        /// </summary>
        public static string Отправляется_документов_за_оди {
            get {
                return ResourceManager.GetString("Отправляется_документов_за_оди", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Папка для размещения дампов.
        /// </summary>
        public static string Папка_для_размещения_дампов {
            get {
                return ResourceManager.GetString("Папка_для_размещения_дампов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры потребления ресурсов.
        /// </summary>
        public static string Параметры_потребления_ресурсов {
            get {
                return ResourceManager.GetString("Параметры_потребления_ресурсов", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль.
        /// </summary>
        public static string Пароль {
            get {
                return ResourceManager.GetString("Пароль", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перезапустить службу.
        /// </summary>
        public static string Перезапустить_службу {
            get {
                return ResourceManager.GetString("Перезапустить_службу", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перенести в папку базы.
        /// </summary>
        public static string Перенести_в_папку_базы {
            get {
                return ResourceManager.GetString("Перенести_в_папку_базы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Период опроса сервера клиентам.
        /// </summary>
        public static string Период_опроса_сервера_клиентам {
            get {
                return ResourceManager.GetString("Период_опроса_сервера_клиентам", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Период опроса сервера клиентам.
        /// </summary>
        public static string Период_опроса_сервера_клиентам0 {
            get {
                return ResourceManager.GetString("Период_опроса_сервера_клиентам0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По умолчанию 0 - не ограничено.
        /// </summary>
        public static string По_умолчанию_0_не_ограничено {
            get {
                return ResourceManager.GetString("По_умолчанию_0_не_ограничено", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По умолчанию 30000 мс - 30 сек.
        /// </summary>
        public static string По_умолчанию_30000_мс_30_сек {
            get {
                return ResourceManager.GetString("По_умолчанию_30000_мс_30_сек", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По умолчанию 40 одновременных потоков ввода-вывода.
        /// </summary>
        public static string По_умолчанию_40_одновременных_ {
            get {
                return ResourceManager.GetString("По_умолчанию_40_одновременных_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По умолчанию 7000 мс - 7 сек.
        /// </summary>
        public static string По_умолчанию_7000_мс_7_сек {
            get {
                return ResourceManager.GetString("По_умолчанию_7000_мс_7_сек", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подробнее.
        /// </summary>
        public static string Подробнее {
            get {
                return ResourceManager.GetString("Подробнее", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подробнее.
        /// </summary>
        public static string Подробнее0 {
            get {
                return ResourceManager.GetString("Подробнее0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подробнее.
        /// </summary>
        public static string Подробнее1 {
            get {
                return ResourceManager.GetString("Подробнее1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подробнее.
        /// </summary>
        public static string Подробнее2 {
            get {
                return ResourceManager.GetString("Подробнее2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подробнее.
        /// </summary>
        public static string Подробнее3 {
            get {
                return ResourceManager.GetString("Подробнее3", resourceCulture);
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
        ///   Ищет локализованную строку, похожую на Поиск серверов ZalvaVik.
        /// </summary>
        public static string Поиск_серверов_Mobile_SMARTS0 {
            get {
                return ResourceManager.GetString("Поиск_серверов_Mobile_SMARTS0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Порт.
        /// </summary>
        public static string Порт {
            get {
                return ResourceManager.GetString("Порт", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Порт отладчика.
        /// </summary>
        public static string Порт_отладчика {
            get {
                return ResourceManager.GetString("Порт_отладчика", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Права и безопасность.
        /// </summary>
        public static string Права_и_безопасность {
            get {
                return ResourceManager.GetString("Права_и_безопасность", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверить.
        /// </summary>
        public static string Проверить {
            get {
                return ResourceManager.GetString("Проверить", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка регулярного выражения.
        /// </summary>
        public static string Проверка_регулярного_выражения {
            get {
                return ResourceManager.GetString("Проверка_регулярного_выражения", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Производительность.
        /// </summary>
        public static string Производительность {
            get {
                return ResourceManager.GetString("Производительность", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произвольно.
        /// </summary>
        public static string Произвольно {
            get {
                return ResourceManager.GetString("Произвольно", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регулярное выражение.
        /// </summary>
        public static string Регулярное_выражение {
            get {
                return ResourceManager.GetString("Регулярное_выражение", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим.
        /// </summary>
        public static string Режим {
            get {
                return ResourceManager.GetString("Режим", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Результат.
        /// </summary>
        public static string Результат {
            get {
                return ResourceManager.GetString("Результат", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервер нагружен когда выполняется обработка задач в памяти сервера, загружает компьютер..
        /// </summary>
        public static string Сервер_нагружен_когда_выполняе {
            get {
                return ResourceManager.GetString("Сервер_нагружен_когда_выполняе", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервис печати.
        /// </summary>
        public static string Сервис_печати {
            get {
                return ResourceManager.GetString("Сервис_печати", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат.
        /// </summary>
        public static string Сертификат {
            get {
                return ResourceManager.GetString("Сертификат", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сжимать справочники и таблицы.
        /// </summary>
        public static string Сжимать_справочники_и_таблицы {
            get {
                return ResourceManager.GetString("Сжимать_справочники_и_таблицы", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скрывать список доступных на сервере баз данных.
        /// </summary>
        public static string Скрывать_список_доступных_на_с {
            get {
                return ResourceManager.GetString("Скрывать_список_доступных_на_с", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние.
        /// </summary>
        public static string Состояние {
            get {
                return ResourceManager.GetString("Состояние", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние.
        /// </summary>
        public static string Состояние0 {
            get {
                return ResourceManager.GetString("Состояние0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние.
        /// </summary>
        public static string Состояние1 {
            get {
                return ResourceManager.GetString("Состояние1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние.
        /// </summary>
        public static string Состояние2 {
            get {
                return ResourceManager.GetString("Состояние2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние.
        /// </summary>
        public static string Состояние3 {
            get {
                return ResourceManager.GetString("Состояние3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить изменения.
        /// </summary>
        public static string Сохранить_изменения {
            get {
                return ResourceManager.GetString("Сохранить_изменения", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить настройки.
        /// </summary>
        public static string Сохранить_настройки {
            get {
                return ResourceManager.GetString("Сохранить_настройки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Справочник товаров в памяти.
        /// </summary>
        public static string Справочник_товаров_в_памяти {
            get {
                return ResourceManager.GetString("Справочник_товаров_в_памяти", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Строка для проверки.
        /// </summary>
        public static string Строка_для_проверки {
            get {
                return ResourceManager.GetString("Строка_для_проверки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут блокировки, минут.
        /// </summary>
        public static string Таймаут_блокировки {
            get {
                return ResourceManager.GetString("Таймаут_блокировки", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Управление ресурсами.
        /// </summary>
        public static string Управление_ресурсами {
            get {
                return ResourceManager.GetString("Управление_ресурсами", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учетная запись для печати.
        /// </summary>
        public static string Учетная_запись_для_печати {
            get {
                return ResourceManager.GetString("Учетная_запись_для_печати", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фильтровать.
        /// </summary>
        public static string Фильтровать {
            get {
                return ResourceManager.GetString("Фильтровать", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Число потоков.
        /// </summary>
        public static string Число_потоков {
            get {
                return ResourceManager.GetString("Число_потоков", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Число потоков ввода вывода.
        /// </summary>
        public static string Число_потоков_ввода_вывода {
            get {
                return ResourceManager.GetString("Число_потоков_ввода_вывода", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Число свободных потоков для запросов.
        /// </summary>
        public static string Число_свободных_потоков_для_за {
            get {
                return ResourceManager.GetString("Число_свободных_потоков_для_за", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Число свободных потоков для локальных запросов.
        /// </summary>
        public static string Число_свободных_потоков_для_ло {
            get {
                return ResourceManager.GetString("Число_свободных_потоков_для_ло", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этим параметром можно снижать сложность интеграции.
        /// </summary>
        public static string Этим_параметром_можно_снижать_ {
            get {
                return ResourceManager.GetString("Этим_параметром_можно_снижать_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этот блок осуществляет настройки мобильного агента, который загружается вместе с данными - он может поставляться как отдельно сервисами (с расширением *.cab), так и вместе с интегрированной базой (с расширением *.data).
        /// </summary>
        public static string Этот_блок_осуществляет_настрой {
            get {
                return ResourceManager.GetString("Этот_блок_осуществляет_настрой", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этот параметр задает максимальное число потоков ввода-вывода, которые могут быть единовременно запрошены или выполняться. При превышении этого значения, запрос будет ожидать свободного слота для потока, или будет оборван по истечении таймаута блокировки системы..
        /// </summary>
        public static string Этот_параметр_задает_максималь {
            get {
                return ResourceManager.GetString("Этот_параметр_задает_максималь", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Этот параметр задает число одновременных потоков ввода-вывода для обмена сервера с клиентом..
        /// </summary>
        public static string Этот_параметр_задает_число_одн {
            get {
                return ResourceManager.GetString("Этот_параметр_задает_число_одн", resourceCulture);
            }
        }
    }
}
