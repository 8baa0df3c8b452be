using Alnotor.ExtensionServer.v1;
using System.Collections.Concurrent;

namespace Alnotor.ExtensionServer
{
	/// <summary>
	/// Интерфейс для работы с хранилищем таск.
	/// </summary>
	public interface ITaskStorageApi<T1, T2>
	{
		/// <summary>
		/// Время жизни зарезервированной задачи
		/// </summary>
		TaskLifetime Lifetime { get; set; }

		/// <summary>
		/// Зарезервировать задачу на обработку
		/// </summary>
		/// <param name="taskType">Тип задачи</param>
		/// <param name="data">Данные для задачи</param>
		/// <returns>Номер задачи</returns>
		TaskApi<T1, T2> Add(string taskType, T1 data);

		TaskApi<T1, T2> Get(string id);

		/// <summary>
		/// Удалить задачу из хранилища (Возвращает TRUE если задача найжена)
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		bool Remove(string id);
	}

	public enum TaskLifetime
	{
		/// <summary>
		/// в момент запроса
		/// </summary>
		OnRequest,

		/// <summary>
		/// перед отдачей целиком готового результата 
		/// </summary>
		BeforeGetCompleteResult
	}
}
