using System;

namespace Alnotor.ZalvaVik.API
{
    /// <summary>
    /// Описание параметра действия для документации API
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class SwaggerActionDescriptionAttribute : Attribute
    {
        public SwaggerActionDescriptionAttribute(string param, string text)
        {
            Param = param;
            Text = text;
        }

        public string Param { get; private set; }

        public string Text { get; private set; }
    }
}
