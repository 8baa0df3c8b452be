namespace Alnotor.Execution
{
    /// <summary>
    /// Результат выполнения операции
    /// </summary>
    public class ActionResult
    {
        public ActionResult(bool isSuccess, string error)
        {
            IsSuccess = isSuccess;
            Error = error;
        }

        public bool IsSuccess { get; private set; }

        public string Error { get; private set; }
    }
}
