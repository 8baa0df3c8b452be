/*
 * Holds one pending object for ObjectSaveScheduler with its timeout and the moment its deadline is
 * counted from.
 */
using System;

namespace Alnotor.ZalvaVik.API.V1.Saver
{
    class ObjectSaverInfo<T>
    {
        public ObjectSaverInfo()
        {
        }

        public ObjectSaverInfo(bool recreateChange)
        {
            _recreateChange = recreateChange;
        }

        DateTime _changeTime = DateTime.Now;
        public DateTime ChangeTime
        {
            get { return _changeTime; }
        }

        bool _changed = true;
        bool _recreateChange = true;
        public bool Changed
        {
            get { return _changed; }
            // Marking changed restarts the deadline only when recreateChange is set; otherwise it
            // counts from construction. New entries start as changed.
            set { if(value && _recreateChange)
                    _changeTime = DateTime.Now;
                _changed = value; }
        }

        public T InnerObject { get; set; }

        public int Timeout { get; set; }
    }
}
