using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Threading.Tasks;
using Alnotor.Markirovka;
using Alnotor.Markirovka.ISMP.Security;

namespace Alnotor.ExtensionServer.v1
{
	/// <summary>
	/// Подпись
	/// </summary>
	public abstract class SignController : RootController
	{
		public const int TIMEOUT_WAIT_SIGN_MAX = 60000;
		public const int TIMEOUT_WAIT_SIGN_MIN = 0;
		private static int _timeoutWaitSign;

		/// <summary>
		/// Таймаут ожидания подписи. Если больше 0 - тогда POST будет ждать, пока таймаут не истечет. Если подпись будет готова во время ожидания, клиент сразу ее получит.
		/// </summary>
		public static int TimeoutWaitPost { get { return _timeoutWaitSign; } set
		{
			if (value < TIMEOUT_WAIT_SIGN_MIN) _timeoutWaitSign = TIMEOUT_WAIT_SIGN_MIN;
			else if (value > TIMEOUT_WAIT_SIGN_MAX) _timeoutWaitSign = TIMEOUT_WAIT_SIGN_MAX;
			else _timeoutWaitSign = value;
		} }

		public SignController()
		{
			_apiSecurity = new ISMPCryptoAPISecurity();
		}

		/// <summary>
		/// Тип зарезервированной задачи 
		/// </summary>
		public abstract string TaskType { get; }

		protected ITaskStorageApi<SignedEntity, string> Storage { get { return SignedEntityStorageFactory.Instance; } }

		/// <summary>
		/// Подписать данные
		/// </summary>
		/// <param name="data"></param>
		/// <param name="certThumb"></param>
		/// <returns></returns>
		protected abstract string Sign(string data, string certThumb);

		protected Alnotor.Markirovka.ISMP.Security.IISMPSecurity _apiSecurity;

		/// <summary>
		/// Создать задачу на подпись
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		[HttpPost]
		public object Post([FromBody]SignedEntity entity)
		{
			return Invoke(() =>
			{
				var task = Storage.Add(TaskType, entity);

				SignAsync(task, _timeoutWaitSign);

				return Request.CreateResponse(HttpStatusCode.Created, task);
			});
		}

		/// <summary>
		/// Получить результат по таск
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpGet]
		public object GetTask(string id)
		{
			return Invoke(() =>
			{
				var task = Storage.Get(id);

				return Request.CreateResponse(HttpStatusCode.OK, task);
			});
		}

		/// <summary>
		/// Удалить результат
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[HttpDelete]
		public object DeleteTask(string id)
		{
			return Invoke(() =>
			{
				if (Storage.Remove(id))
					return Request.CreateResponse(HttpStatusCode.NoContent);
				else
					return Request.CreateResponse(HttpStatusCode.NotFound);
			});
		}

		private void SignAsync(TaskApi<SignedEntity, string> task, int timeoutMs)
		{
			var ts = System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				try
				{
					if (task.Request == null)
					{
						task.SetError(ApiError.RequestNullOrEmpty);
						return;
					}

					if (string.IsNullOrEmpty(task.Request.DataInBase64))
					{
						task.SetError(ApiError.SignDataNullOrEmpty);
						return;
					}

					task.Process();

					var plainData = task.Request.GetDataStringFromBase64();
					var result = Sign(plainData, task.Request.CertificateThumb);

					task.SetResponse(result);
				}
				catch (MarkirovkaException ex)
				{
					Log.Write(ex);
					task.SetError((int)ApiError.CertificateNoFound, ex.Message);
				}
				catch (Exception ex)
				{
					Log.Write(ex);
					task.SetUnknownError(ex.Message);
				}
			});

			if (timeoutMs > 0) ts.Wait(timeoutMs);
		}
	}
}
