/*
 * Abstracts saving objects of type T: identity, a timeout, overwrite-aware update brackets,
 * changes from collections of type E, then commit or reset.
 */
namespace Alnotor.ZalvaVik.API.V1.Saver
{
    public interface IObjectSaverSchedulerProvider<T, E>
    {
        int GetTimeOut();
        string GetId(T obj);
        void BeginUpdate(T obj, bool overwrite, int timeout);
        void EndUpdate(T obj,bool overwrite);
        void Update(T obj, E collection);
        void Remove(T obj, E collection);
        void Reset(T obj);
        void Commit(T obj);
    }
}
