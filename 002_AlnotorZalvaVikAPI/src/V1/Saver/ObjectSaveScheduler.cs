/*
 * Delays and batches saves of objects under edit. BeginUpdate puts an object in a pending list
 * keyed by the provider's id; Update and Commit mark it changed or saved, and EndUpdate or the
 * timer closes the edit. One one-shot System.Threading.Timer runs ProcessDocuments. That pass
 * removes each entry older than its timeout and rearms the timer for the nearest remaining
 * deadline. It then commits changed entries and ends their update through the provider, outside
 * the locks. All object-specific work (locking, saving, ids, default timeout) goes to the
 * IObjectSaverSchedulerProvider. The list is guarded by _docLock, while arming the timer and
 * running a pass are serialized on the timer object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Alnotor.ZalvaVik.API.V1.Saver
{
    public class ObjectSaveScheduler<T,E>
    {
        //таймер

        volatile bool inProcess = false;
        /// <summary>
        /// Disposed and set to null by the finalizer; every timer path checks it for null before
        /// use.
        /// </summary>
        Timer _timer;

        readonly object _docLock = new object();
        /// <summary>
        /// Pending entries, matched everywhere by provider.GetId; AddScheduledDoc keeps at most one
        /// entry per id.
        /// </summary>
        List<ObjectSaverInfo<T>> _docs = new List<ObjectSaverInfo<T>>();

        volatile bool _timerStarted = false;
        /// <summary>
        /// Provider default timeout in ms, cached by StartTimer; it stays 0 until the timer is
        /// first started, and RestartTimer uses it as the upper bound of a rearm delay.
        /// </summary>
        int timeOut = 0;

        IObjectSaverSchedulerProvider<T,E> _provider;

        /// <summary>
        /// Set when the timer is armed or finishes a pass; EnsureUncaptureTimerAlive compares it
        /// with twice timeOut to find a timer that stopped firing.
        /// </summary>
        DateTime _lastStartTime;

        public ObjectSaveScheduler(IObjectSaverSchedulerProvider<T,E> provider)
        {
            _provider = provider;
            // Created with no due time, so nothing fires until StartTimer or a rearm calls Change.
            _timer = new Timer(new TimerCallback(ProcessDocuments));
        }

        ~ObjectSaveScheduler()
        {
            // Clearing the field makes later calls and callbacks return at their null checks
            // instead of using the disposed timer.
            _timer.Dispose();
            _timer = null;
        }

        public bool TimerStarted
        {
            get
            {
                lock (_docLock)
                    return _timerStarted;
            }
        }

        void StartTimer()
        {
            if (_timer == null)
                return;
            lock (_timer)
            {
                // Only an idle timer is armed, so adding more objects while a one-shot is pending
                // does not push the first deadline back.
                if (!_timerStarted)
                {
                    timeOut = GetTimeOut();
                    // Period Infinite makes it a one-shot; ProcessDocuments must rearm it through
                    // RestartTimer.
                    _timerStarted = _timer.Change(timeOut, Timeout.Infinite);
                    _lastStartTime = DateTime.Now;
                }

            }
        }

        /// <summary>
        /// time is the smallest remaining timeout in ms, or int.MinValue when no entry was left
        /// waiting. With int.MinValue and an empty list the timer stays off. Otherwise the delay is
        /// capped at timeOut and padded by 500 ms, with 500 ms as the floor. Example: 1200 ms left
        /// with timeOut 30000 gives 1700 ms; 300 ms left gives 500 ms; int.MinValue with entries
        /// added during the pass gives 500 ms.
        /// </summary>
        void RestartTimer(int time)
        {
            if (_timer == null)
                return;
            lock (_docLock)
            {
                try
                {
                    _timerStarted = false;
                    if (time != int.MinValue || _docs.Count != 0)
                    {
                        if (time > 500)
                        {
                            if (time > timeOut)
                                time = timeOut;
                            _timerStarted = _timer.Change(time + 500, Timeout.Infinite);
                        }
                        else
                            _timerStarted = _timer.Change(500, Timeout.Infinite);
                    }
                }
                catch (Exception)
                {
                    // A failed Change leaves the timer marked stopped, so the next
                    // EnsureUncaptureTimerAlive call rearms it.
                    _timerStarted = false;
                }
            }
        }

        int GetTimeOut()
        {
            return _provider.GetTimeOut();
        }

        /// <summary>
        /// Runs at the start of edit calls and rearms the timer for 500 ms. With timeOut 30000, a
        /// timer marked running that has not started a pass for 60000 ms counts as stalled. The
        /// second check under the timer lock skips a pass already in progress.
        /// </summary>
        void EnsureUncaptureTimerAlive()
        {
            //считаем, что уже нужно перезапустить, если:
            //  выключена ссылка за таймер	и есть что грузить
            //  таймер работал, но не двигается последние timeout * 2 мсек
            try
            {
                if (_timer == null)
                    return;
                if ((!_timerStarted && _docs.Count > 0) ||
                    (_timerStarted && !inProcess &&
                    ((DateTime.Now - _lastStartTime).TotalMilliseconds > timeOut * 2)))
                    lock (_timer)
                    {
                        if (_timer != null && !inProcess)
                        {
                            _lastStartTime = DateTime.Now;
                            _timerStarted = _timer.Change(500, Timeout.Infinite);
                        }
                    }
            }
            catch (Exception ex)
            {
                Log.Write("ObjectSaveScheduler - ошибка проверки перезапуска таймера", ex);
            }
        }

        /// <summary>
        /// Saves through the provider first, then clears Changed on a pending entry, so neither the
        /// timer nor EndUpdate saves it again.
        /// </summary>
        public void Commit(T entity)
        {
            if (entity == null)
                return;
            _provider.Commit(entity);
            UpdateChanged(entity, true);
        }

        /// <summary>
        /// Applies the change through the provider and then marks the pending entry changed; an
        /// object with no entry is scheduled as a new one with the cached timeout.
        /// </summary>
        public void Update(T entity, E collect)
        {
            if (entity == null)
                return;
            _provider.Update(entity, collect);
            if(!UpdateChanged(entity, false))
                AddScheduledDoc(entity, false, timeOut);
        }

        /// <summary>
        /// Passes straight to the provider; the pending list is left as is.
        /// </summary>
        public void Remove(T entity, E collect)
        {
            if (entity == null)
                return;
            _provider.Remove(entity, collect);
        }

        /// <summary>
        /// Sets Changed to the opposite of commited on the entry with the same id and reports
        /// whether one existed. Setting Changed to true can move the entry's deadline, see
        /// ObjectSaverInfo.
        /// </summary>
        private bool UpdateChanged(T entity, bool commited)
        {
            EnsureUncaptureTimerAlive();

            string entityId = _provider.GetId(entity);

            lock (_docLock)
            {
                var findedDoc = _docs.FirstOrDefault(t => _provider.GetId(t.InnerObject) == entityId);
                if (findedDoc != null)
                {
                    findedDoc.Changed = !commited;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An object already pending is only marked changed; otherwise it is added with the cached
        /// timeout, or the provider's timeout when none has been cached yet.
        /// </summary>
        public void BeginUpdate(T entity, bool overwrite)
        {
            EnsureUncaptureTimerAlive();

            if (entity == null)
                return;

            if (!UpdateChanged(entity, false))
            {
                int to = timeOut;
                if (to == 0) to = GetTimeOut();
                AddScheduledDoc(entity, overwrite, to);
            }
        }

        public void BeginUpdate(T entity)
        {
            BeginUpdate(entity, false);
        }

        /// <summary>
        /// Returns the pending object with this id, or default(T) when none is pending.
        /// </summary>
        public T GetScheduledObject(string id)
        {
            lock (_docLock)
            {
                var finded = _docs.FirstOrDefault(t => _provider.GetId(t.InnerObject) == id);
                if (finded != null)
                    return finded.InnerObject;
            }
            return default(T);
        }

        /// <summary>
        /// The timeout is never below the cached one: 10000 with timeOut 30000 becomes 30000.
        /// recreate goes on to AddScheduledDoc and to the new entry.
        /// </summary>
        public void BeginUpdate(T entity, bool overwrite, int timeoutlocal, bool recreate = true)
        {
            EnsureUncaptureTimerAlive();

            if (entity == null)
                return;

            if (!UpdateChanged(entity, false))
            {
                int to = timeoutlocal;
                if (to <= this.timeOut) to = this.timeOut;
                AddScheduledDoc(entity, overwrite, to, recreate);
            }
        }

        /// <summary>
        /// A new id is added, and the provider's BeginUpdate runs once for it inside _docLock. An
        /// existing id is replaced by a fresh entry only when recreate is set; that entry has a new
        /// change time and timeout and Changed true, and the provider is not called again. In every
        /// case the timer is started if it is idle.
        /// </summary>
        private void AddScheduledDoc(T document, bool overwrite, int timeout, bool recreate = true)
        {
            string id = _provider.GetId(document);

            lock (_docLock)
            {
                var finded = _docs.FirstOrDefault(t => _provider.GetId(t.InnerObject) == id);
                if (finded != null)
                {
                    if (recreate)
                    {
                        _docs.Remove(finded);
                        _docs.Add(new ObjectSaverInfo<T>(recreate) { InnerObject = document, Timeout = timeout });
                    }
                }
                else
                {
                    _docs.Add(new ObjectSaverInfo<T>(recreate) { InnerObject = document, Timeout = timeout });

                    _provider.BeginUpdate(document, overwrite, timeout);
                }
            }
            StartTimer();
        }

        public void EndUpdate(T entity, bool overwrite)
        {
            if (entity == null)
                return;

            EndUpdateById(_provider.GetId(entity), entity, overwrite);
        }

        public void EndUpdate(T entity)
        {
            EndUpdate(entity, false);
        }

        public void EndUpdateById(string id)
        {
            EndUpdateById(id, default(T), false);
        }

        /// <summary>
        /// A pending entry is removed under the lock, then, outside it, committed if changed and
        /// ended through the provider. An id with no entry is ended directly only when an entity is
        /// given, so EndUpdateById(id) alone then does nothing.
        /// </summary>
        public void EndUpdateById(string id, T entity, bool overwrite)
        {
            object docToSave = null;
            object docToEnd = null;
            lock (_docLock)
            {
                var finded = _docs.FirstOrDefault(t => _provider.GetId(t.InnerObject) == id);
                if (finded != null)
                {
                    if (finded.Changed)
                        docToSave = finded.InnerObject;
                    docToEnd = finded.InnerObject;
                    _docs.Remove(finded);
                }
                else if (entity != null)
                    _provider.EndUpdate(entity, overwrite);
            }

            if (docToEnd != null)
            {
                if (docToSave != null)
                    Commit((T)docToSave);
                _provider.EndUpdate((T)docToEnd, overwrite);
            }
        }

        /// <summary>
        /// Drops the pending entry without saving; the provider's Reset runs only for an entry
        /// marked changed, and its EndUpdate is not called.
        /// </summary>
        public void ResetUpdate(T entity)
        {
            if (entity == null)
                return;
            object r = null;
            lock (_docLock)
            {
                var finded = _docs.FirstOrDefault(t => _provider.GetId(t.InnerObject) == _provider.GetId(entity));
                if (finded != null)
                {
                    if (finded.Changed)
                        r = finded.InnerObject;
                    _docs.Remove(finded);
                }

            }
            if (r != null)
                _provider.Reset((T)r);
        }

        /// <summary>
        /// Timer callback. Entries whose age since ChangeTime exceeds their Timeout move to
        /// processed, and for the rest the smallest remaining time is kept for RestartTimer. Saving
        /// runs after the timer lock is released, so a slow save does not hold that lock.
        /// </summary>
        void ProcessDocuments(object obj)
        {
            if (_timer == null)
                return;
            List<ObjectSaverInfo<T>> processed = new List<ObjectSaverInfo<T>>();
            lock (_timer)
            {
                int minTime = int.MinValue;
                // One timestamp for the whole pass, so every entry is measured against the same
                // moment.
                DateTime now = DateTime.Now;
                try
                {
                    // Tells EnsureUncaptureTimerAlive that a pass is running, so it does not rearm
                    // the timer meanwhile.
                    inProcess = true;

                    int i = 0;
                    while (i < _docs.Count)
                    {
                        ObjectSaverInfo<T> processedElement = null;
                        try
                        {
                            lock (_docLock)
                                processedElement = _docs[i];
                            if (processedElement == null)
                                continue;

                            TimeSpan x = (now - processedElement.ChangeTime);
                            if (x.TotalMilliseconds > processedElement.Timeout)
                            {
                                lock (_docLock)
                                    _docs.Remove(processedElement);
                                processed.Add(processedElement);
                                // Removal shifts later entries down; this decrement cancels the
                                // finally increment so the same index is read again.
                                i--;
                            }
                            else
                            {
                                // Remaining ms for this entry, e.g. Timeout 30000 and age 28800
                                // leave 1200.
                                var timeout = processedElement.Timeout - x.TotalMilliseconds;
                                if (minTime == int.MinValue || timeout < minTime)
                                    minTime = (int)timeout;
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            i++;
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // The watchdog time is reset and inProcess cleared before the rearm, so
                    // EnsureUncaptureTimerAlive measures from the end of this pass.
                    _lastStartTime = DateTime.Now;
                    inProcess = false;
                    //Restart timer here
                    RestartTimer(minTime);
                }
            }

            foreach (var itm in processed)
            {
                try
                {
                    // Entries still marked changed are saved before the provider ends the update;
                    // a failure is logged and the remaining entries still run.
                    if (itm.Changed)
                        Commit(itm.InnerObject);
                    _provider.EndUpdate(itm.InnerObject, false);
                }
                catch (Exception ex)
                {
                    Log.Write("ObjectSaveScheduler - ошибка сохранения объекта", ex);
                }
            }
        }
    }
}
