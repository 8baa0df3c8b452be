using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Alnotor.CompactForms
{
    /// <summary>
    /// Стек экранов клиента: Show открывает экран поверх главной формы (OwnerForm), закрытый экран
    /// снимается со стека и сообщается через Closed (sender - закрытый экран). Session - данные, которые
    /// экраны передают друг другу.
    /// </summary>
    public static class FormStack
    {
        private static readonly List<Form> stack = new List<Form>();
        private static readonly Hashtable session = new Hashtable();

        /// <summary>
        /// Главная форма программы
        /// </summary>
        public static Form OwnerForm
        {
            get { return ownerForm; }
            set
            {
                ownerForm = value;
                ownerShown = false;
                if (value != null)
                    value.Shown += delegate { ownerShown = true; };
            }
        }
        private static Form ownerForm;
        // экраны, открытые до показа главной формы, показываются после неё, иначе она их закроет
        private static bool ownerShown;

        /// <summary>
        /// Экран закрыт
        /// </summary>
        public static event EventHandler Closed;

        /// <summary>
        /// Данные сеанса по имени; отсутствующее - null
        /// </summary>
        public static Hashtable Session
        {
            get { return session; }
        }

        /// <summary>
        /// Верхний экран стека; null, если экранов нет
        /// </summary>
        public static Form Current
        {
            get
            {
                lock (stack)
                    return stack.Count == 0 ? null : stack[stack.Count - 1];
            }
        }

        public static int StackCount
        {
            get
            {
                lock (stack)
                    return stack.Count;
            }
        }

        /// <summary>
        /// Создаёт экран этого типа и показывает его поверх главной формы
        /// </summary>
        public static Form Show(Type formType)
        {
            if (OwnerForm != null && OwnerForm.InvokeRequired)
                return (Form)OwnerForm.Invoke(new Func<Type, Form>(Show), formType);

            Form form = (Form)Activator.CreateInstance(formType);
            lock (stack)
                stack.Add(form);
            form.FormClosed += Form_FormClosed;
            if (OwnerForm != null)
            {
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Size = OwnerForm.Size;
                form.TopMost = OwnerForm.TopMost;
                if (ownerShown)
                    form.Show(OwnerForm);
                else
                    OwnerForm.Shown += delegate { if (!form.IsDisposed) form.Show(OwnerForm); };
            }
            else
                form.Show();
            return form;
        }

        private static void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            lock (stack)
                stack.Remove((Form)sender);
            EventHandler handler = Closed;
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Выполняет метод в потоке главной формы
        /// </summary>
        public static object Invoke(Delegate method)
        {
            return OwnerForm.Invoke(method);
        }

        /// <summary>
        /// Выполняет метод в потоке главной формы (прямо, если вызван из него)
        /// </summary>
        public static object InvokeIfNeeded(Delegate method)
        {
            if (OwnerForm != null && OwnerForm.InvokeRequired)
                return OwnerForm.Invoke(method);
            return method.DynamicInvoke();
        }
    }
}
