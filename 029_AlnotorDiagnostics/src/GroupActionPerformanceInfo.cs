using System;
using System.Collections.Generic;

namespace Alnotor.Diagnostics
{
    public class GroupActionPerformanceInfo : ActionPerformanceInfo
    {
        Stack<long> stack = new Stack<long>();

        public override void Begin()
        {
            stack.Push(Environment.TickCount);
            _beginDate = DateTime.Now;
        }

        public override bool EndWithParent(ActionPerformanceInfo parentActionPerformanceInfo)
        {
            if (stack.Count == 0)
                return false;

            _lastTime = Environment.TickCount - stack.Pop();
            _totalTime += _lastTime;
            if (_callCount == 0)
            {
                TimeFirstCall = _lastTime;
                SelfTimeFirstCall = TimeFirstCall - TotalTimeInnerMethods;
            }

            _callCount++;
            _endDate = DateTime.Now;
            
            if (_callCount > 1)
            {
                if (_lastTime < minTime)
                    minTime = _lastTime;
                if (_lastTime > maxTime)
                    maxTime = _lastTime;
            }

            if (parentActionPerformanceInfo != null)
            {
                parentActionPerformanceInfo.TotalTimeInnerMethods += _lastTime;
            }

            return true;
        }
    }
}
