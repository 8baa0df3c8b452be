using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Alnotor.Infrastructure.Forms.WPFControls
{
    /// <summary>
    /// Надпись "ожидание": пока видна, за ней бегут точки.
    /// </summary>
    public class TextLoadingWait : TextBlock
    {
        readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        int _dots;

        public TextLoadingWait()
        {
            VerticalAlignment = VerticalAlignment.Center;
            _timer.Tick += (s, e) =>
            {
                _dots = (_dots + 1) % 4;
                Text = MultiLang.TR.Translate("TextLoadingWait-1", "Please wait") + new string('.', _dots);
            };
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                    _timer.Start();
                else
                    _timer.Stop();
            };
        }
    }
}
