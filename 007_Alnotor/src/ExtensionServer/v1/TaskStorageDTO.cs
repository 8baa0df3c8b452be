/*
 * Enumerations for a task's lifecycle state and the error codes a task can carry.
 */
using System.Diagnostics;

namespace Alnotor.ExtensionServer.v1
{
	#region DTO
	public enum TaskState
	{
		//Зарезервирован
		Created = 1,

		//Обработка
		Process = 2,

		//Готово
		Ready = 3,

		//Ошибка
		Error = 4
	}

    public enum ApiError
    {
        None = 0,
        Unknown = 999,
        RequestNullOrEmpty = 1,
        SignDataNullOrEmpty = 2,
        /// <summary>
        /// SignController assigns this for every MarkirovkaException.
        /// </summary>
        CertificateNoFound = 3,
    }
	#endregion
}
