namespace Alnotor.Diagnostics
{
    public interface ICoreUtils
    {
        void PerformScan(string barcode);
        void PrintMemory(string addInfo);
        string GetDataBaseFolder();
        string GetMainFolder();
    }
}
