using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Alnotor.ExtensionServer.v1
{
    /// <summary>
    /// Задача POST запроса API
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    public class TaskApi<T1, T2>
    {
        public TaskApi(string taskType, T1 value)
        {
            Id = Guid.NewGuid().ToString();
            TimestampCreated = DateTime.Now;
            TaskType = taskType;
            Request = value;
            _state = TaskState.Created;
        }

        /// <summary>
        /// id запроса
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Время постройки запроса
        /// </summary>
        [JsonIgnore]
        public DateTime TimestampCreated { get; private set; }

        /// <summary>
        /// Тип запроса
        /// </summary>
        public string TaskType { get; private set; }

        /// <summary>
        /// Cтруктура поста запроса
        /// </summary>
        [JsonIgnore]
        public T1 Request { get; private set; }

        private T2 _response;

        private TaskState _state;

        private TaskApiError _error;

        private object _lockObj = new object();

        /// <summary>
        /// Ответ задачи
        /// </summary>
        public T2 Response { get { lock (_lockObj) { return _response; } } }

        /// <summary>
        /// Состояние задачи
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public TaskState State { get { lock (_lockObj) { return _state; } } }

        /// <summary>
        /// Ошибка выполнения задачи
        /// </summary>
        public TaskApiError Error { get { lock (_lockObj) { return _error; } } }

        /// <summary>
        /// Установка состояния задачи - В обработке
        /// </summary>
        public void Process()
        {
            lock (_lockObj)
            {
                _state = TaskState.Process;
            }
        }

        /// <summary>
        /// Установка ответа задачи
        /// </summary>
        /// <param name="response">тело ответа</param>
        public void SetResponse(T2 response)
        {
            lock (_lockObj)
            {
                _state = TaskState.Ready;
                _response = response;
                _error = null;
            }
        }

        /// <summary>
        /// Установка ошибки выполнения задачи
        /// </summary>
        /// <param name="code">код ошибки</param>
        public void SetError(ApiError code)
        {
            var description = ApiErrorDescription.GetDescription(code);
            SetError((int)code, description);
        }

        /// <summary>
        /// Установка неизвестной ошибки выполнения задачи
        /// </summary>
        /// <param name="errorMessage">сообщение об ошибке</param>
        public void SetUnknownError(string errorMessage)
        {
            SetError(999, errorMessage);
        }

        /// <summary>
        /// Установка ошибки выполнения задачи
        /// </summary>
        /// <param name="code">код ошибки</param>
        /// <param name="description">сообщение об ошибки</param>
        public void SetError(int code, string description)
        {
            lock (_lockObj)
            {
                _state = TaskState.Error;
                _error = new TaskApiError
                {
                    Code = code,
                    Description = description
                };
            }
        }
    }

    public class TaskApiError
    {
        /// <summary>
        /// код ошибки
        /// </summary>
        public int Code;

        /// <summary>
        /// сообщение об ошибке
        /// </summary>
        public string Description;
    }
}
