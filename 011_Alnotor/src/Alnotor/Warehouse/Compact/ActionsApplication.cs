using System;

namespace Alnotor.Warehouse.Compact
{
    public enum ApplicationState
    {
        Working,
        Ended,
        Error
    }

    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(string message, ApplicationState state)
        {
            Message = message;
            State = state;
        }

        public string Message { get; private set; }

        public ApplicationState State { get; private set; }
    }

    /// <summary>
    /// Выполняемая операция клиента (ActionWorkflow); Current - последняя начатая из ещё идущих
    /// </summary>
    public class ActionsApplication
    {
        private static ActionsApplication current;
        private ActionsApplication previous;

        public static ActionsApplication Current
        {
            get { return current; }
        }

        public ActionWorkflow Workflow { get; private set; }

        public bool Working { get; private set; }

        /// <summary>
        /// Остановлена без сообщения об окончании
        /// </summary>
        public bool Silent { get; private set; }

        internal static ActionsApplication Begin(ActionWorkflow workflow)
        {
            ActionsApplication app = new ActionsApplication { Workflow = workflow, Working = true, previous = current };
            current = app;
            return app;
        }

        internal void End()
        {
            Working = false;
            if (current == this)
                current = previous;
        }

        /// <summary>
        /// Останавливает операцию (следующее действие не начнётся)
        /// </summary>
        public void Stop(ActionEventArgs e)
        {
            Log.Write("ActionsApplication.Stop: " + e.State + " " + e.Message);
            End();
        }

        /// <summary>
        /// Останавливает операцию без сообщения об окончании
        /// </summary>
        public void StopSilent()
        {
            Silent = true;
            End();
        }
    }
}
