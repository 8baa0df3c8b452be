using System.Windows.Forms;
using Alnotor.CompactForms;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Вход по пользователю и паролю
    /// </summary>
    public class LoginForm : ClientScreen
    {
        private readonly ListBox users = new ListBox();
        private readonly TextBox password = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Bottom };

        public LoginForm()
        {
            Header.Text = LR.Get("Select user and enter password");
            foreach (User user in Environment.Users)
                users.Items.Add(user.Name);
            AddFill(users);
            Controls.Add(password);
            password.BringToFront();
            AddButton(LR.Get("OK"), delegate { TryLogin(); });
        }

        private void TryLogin()
        {
            if (users.SelectedIndex < 0)
                return;
            User user = Environment.Users[users.SelectedIndex];
            if (!user.CheckPassword(password.Text) && user.Password != password.Text)
            {
                Header.Text = LR.Get("Wrong password");
                return;
            }
            FormStack.Session["currentUser"] = user;
            BarcodeLoginForm.CloseBarcodeLoginForm = true;
            Close();
        }
    }
}
