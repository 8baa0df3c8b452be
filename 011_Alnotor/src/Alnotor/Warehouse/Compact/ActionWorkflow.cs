using System;
using Alnotor.Diagnostics;

namespace Alnotor.Warehouse.Compact
{
    public enum WorkflowState
    {
        Running,
        Ended,
        Stopped
    }

    public class WorkflowEventArgs : EventArgs
    {
        public WorkflowEventArgs(WorkflowState state)
        {
            State = state;
        }

        public WorkflowState State { get; private set; }
    }

    /// <summary>
    /// Ход операции: действия по порядку, каждое под профилировщиком действий (Alnotor.Diagnostics);
    /// по окончании - Ended.
    /// </summary>
    public class ActionWorkflow
    {
        private readonly Operation _operation;
        private readonly ActionWorkflow _parent;

        private ActionWorkflow(Operation operation, ActionWorkflow parent)
        {
            _operation = operation;
            _parent = parent;
        }

        public static ActionWorkflow Create(Operation operation, ActionWorkflow parent)
        {
            return new ActionWorkflow(operation, parent);
        }

        public event EventHandler<WorkflowEventArgs> Ended;

        public void Start()
        {
            ActionsApplication app = ActionsApplication.Begin(this);
            WorkflowState state = WorkflowState.Ended;
            ExternalInterface.OnActionBegin(_operation.Uni ?? _operation.Name, true);
            try
            {
                foreach (Action action in _operation.Actions)
                {
                    if (!app.Working)
                    {
                        state = WorkflowState.Stopped;
                        break;
                    }
                    ExternalInterface.OnActionBegin(action.Id, action.Name, action.GetType().Name);
                    try
                    {
                        action.Execute(this);
                    }
                    finally
                    {
                        ExternalInterface.OnActionEnd(action.Id);
                        ExternalInterface.OnActionEndWait(action.Id, action.Name, action.GetType().Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write("ActionWorkflow " + _operation.Name, ex);
                state = WorkflowState.Stopped;
            }
            finally
            {
                ExternalInterface.OnActionEnd(_operation.Uni ?? _operation.Name, null);
                app.End();
            }
            EventHandler<WorkflowEventArgs> handler = Ended;
            if (handler != null && !app.Silent)
                handler(this, new WorkflowEventArgs(state));
        }
    }
}
