using System;
using System.Windows;

namespace Alnotor.ZalvaVik.Desktop
{
    public interface INavigationController
    {
        /// <summary>
        /// Возможность прерывания и просмотра отчета выбранными пользователем данных
        /// </summary>
        bool AbortEnabled { get; }
        /// <summary>
        /// Выполняется перед переходом Вперед и может его отменить, вернув false
        /// </summary>
        /// <returns></returns>
        bool DoSomethingBeforeForward();
        /// <summary>
        /// Текст для кнопки Вперед, чтобы можно было использовать Продолжить вместо Далее
        /// </summary>
        string ForwardButtonText { get; }
        /// <summary>
        /// Возможность перейти вперед
        /// </summary>
        bool ForwardEnabled { get; }
        /// <summary>
        /// Возможность перейти назад
        /// </summary>
        bool BackEnabled { get; }
        /// <summary>
        /// Возможность завершения проца
        /// </summary>
        bool FinishEnabled { get; }
        /// <summary>
        /// Некоторые страницы необязательны. 
        /// </summary>
        bool SkipVisible { get; }
        /// <summary>
        /// включен ли skip
        /// </summary>
        bool SkipEnabled { get; }

        /// <summary>
        /// Вызывается при показе страницы для обновления содержимого, например проверки условий на следующей странице
        /// </summary>
        void RefreshOnShow();

        /// <summary>
        /// Событие для извещения об изменении свойств
        /// </summary>
        Action OnPropertiesChanged { set; }


        /// <summary>
        /// Вызывается при закрытии окна
        /// </summary>
        void OnClosing();
    }

    public interface ITitledWizardPage
    {
        string Title { get; }
        string Subtitle { get; }
    }
}
