using System;
using Alnotor.Warehouse;

namespace Alnotor.Execution
{
    /// <summary>
    /// Выполнение операции на сервере: возвращаемые поля вычисляются по их шаблонам (ValueTemplate)
    /// над переменными сессии
    /// </summary>
    public static class OperationAction
    {
        public static ActionResult Execute(Operation operation, ActionSession session, object sender = null)
        {
            ActionSession previous = ActionSession.ActiveSession;
            ActionSession.ActiveSession = session;
            try
            {
                foreach (FieldInfo field in operation.Returns)
                {
                    if (!string.IsNullOrEmpty(field.ValueTemplate))
                    {
                        session[field.FieldName] = session.EvaluateExpression(field.ValueTemplate);
                    }
                }
                return new ActionResult(true, null);
            }
            catch (Exception ex)
            {
                return new ActionResult(false, ex.Message);
            }
            finally
            {
                ActionSession.ActiveSession = previous;
            }
        }
    }
}
