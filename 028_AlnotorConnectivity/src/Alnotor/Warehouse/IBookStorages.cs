using System;
using System.IO;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Шаблоны этикеток базы
    /// </summary>
    public interface ILabelsStorage
    {
        event EventHandler LabelFilesChanged;

        string GetVersion();

        void WriteAllLabelsZip(Stream stream, bool withPreview);
    }

    /// <summary>
    /// Справочник касс
    /// </summary>
    public interface ICashRegistersStorage
    {
        event EventHandler CashRegisterBookChanged;

        string GetVersion();

        bool WriteBookZip(Stream stream);
    }

    /// <summary>
    /// Справочник палет
    /// </summary>
    public interface IPalletsStorage
    {
        event EventHandler PalletsChanged;

        string GetVersion();

        bool WriteBookZip(Stream stream);
    }
}
