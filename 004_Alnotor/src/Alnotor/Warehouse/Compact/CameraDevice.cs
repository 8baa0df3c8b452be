using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alnotor.Warehouse.Compact {
    /// <summary>
    /// Снимок камеры.
    /// </summary>
    public class Picture {
        private Bitmap _image;

        public Picture(Bitmap image) {
            _image = image;
        }

        public Bitmap GetImage() {
            return _image;
        }
    }

    public class PhotoArgs : EventArgs {
        public Picture Picture;
        public bool Success;
    }

    /// <summary>
    /// Камера устройства: предпросмотр в элементе формы, снимок по клавише.
    /// </summary>
    public abstract class CameraDevice {
        protected Keys _keyShoot = Keys.Enter;
        protected Keys _keyFlash = Keys.F1;
        protected bool _fFlashState;

        public event EventHandler<PhotoArgs> Photo;
        public event EventHandler Cancel;

        /// <summary>
        /// Снимок не сохраняется в файл, только передаётся в PhotoArgs
        /// </summary>
        public bool ToMemory { get; set; }

        /// <summary>
        /// Файл снимка
        /// </summary>
        public string Path { get; set; }

        public abstract bool IsTurnedOn { get; }

        public abstract void TurnOn(Control previewBox);

        public abstract void TurnOff();

        public abstract Picture MakePhoto();

        public virtual void SetFlashState(bool on) {
            _fFlashState = on;
        }

        protected void OnPhoto(PhotoArgs e) {
            EventHandler<PhotoArgs> handler = Photo;
            if (handler != null) handler(this, e);
        }

        protected void OnCancel() {
            EventHandler handler = Cancel;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
