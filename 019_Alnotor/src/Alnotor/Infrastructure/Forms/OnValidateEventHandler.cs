using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Делегат для определения метода определяющего является ли значение поля валидным
    /// </summary>
    /// <param name="value">Значение</param>
    /// <param name="cultureInfo">Язык</param>
    /// <returns>Результат валидации</returns>
    public delegate ValidationResult OnValidateEventHandler(object value, CultureInfo cultureInfo);
}
