namespace Alnotor.ZalvaVik.Synchronizers
{
	/// <summary>
	/// Интерфейс проверки и отправки данных мобилы на сервер
	/// </summary>
	public interface IServerUploader
	{
		bool SendDocument(string document);
		bool AddLicense(string licenseFileName, string licContent);
	}
}
