using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;

namespace Alnotor.ZalvaVik.Desktop
{
    /// <summary>
    /// Основной базовый класс пользовательского элемента диалога.
    /// Является расширением UserControl, добавляя поддержку заголовка окна и INotifyPropertyChanged.
    /// </summary>
    public class UserForm : UserControl, INotifyPropertyChanged, ITitledWizardPage
    {
        /// <summary>
        /// Заголовок окна
        /// </summary>
        public static readonly DependencyProperty TitleProperty = Window.TitleProperty.AddOwner(typeof(UserForm),
            new PropertyMetadata("title"));
        /// <summary>
        /// Подзаголовок окна
        /// </summary>
        public static readonly DependencyProperty TitleDescriptionProperty = DependencyProperty.Register(
            "Subtitle", typeof(string), typeof(UserForm), new UIPropertyMetadata(""));
        /// <summary>
        /// Иконка заголовка окна
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(ImageSource), typeof(UserForm));

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public UserForm()
        {
            // очищаем стиль, чтобы не получалось так, что задали на фрейме, а оно на страницы влияет
            FocusVisualStyle = null;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            FocusVisualStyle = null;
        }

        /// <summary>
        /// Обработчик события Loaded
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e"> Параметры события</param>
        protected virtual void OnLoaded(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// Обработчик события Unloaded
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e"> Параметры события</param>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Заголовок страницы на форме визарда
        /// </summary>
        public virtual string Title 
        {
            get { return GetTitle(); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Прочитать текст заголовка формы.
        /// </summary>
        /// <returns>Текст заголовка</returns>
        protected virtual string GetTitle()
        {
            return (string)GetValue(TitleProperty);
        }

        /// <summary>
        /// Подзаголовок страницы.
        /// Появляется в зеленой полосе, на странице визарда.
        /// </summary>
        public string Subtitle
        {
            get { return GetTitleDescription(); }
            set { SetValue(TitleDescriptionProperty, value); }
        }

        /// <summary>
        /// Прочитать текст подзаголовка формы.
        /// </summary>
        /// <returns>Текст подзаголовка</returns>
        protected virtual string GetTitleDescription()
        {
            return (string)GetValue(TitleDescriptionProperty);
        }

        /// <summary>
        /// Иконка страницы.
        /// Появляется в зеленой полосе, на странице визарда.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Событие об изменении состояния свойств
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Делает вызов события об изменении состояния свойств.
        /// </summary>
        /// <param name="name">Имя свойства.</param>
        protected void OnPropertyChanged(string name = "")
        {
            PropertyChangedEventHandler e = PropertyChanged;
            if (e != null)
            {
                e(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
