using System.Collections.Generic;

namespace Alnotor.Requirements.Problems
{
    public interface IProblem
    {
        /// <summary>
        /// Проверяет, возможно ли исправить проблему
        /// </summary>
        CheckResult Check(Dictionary<string, object> param);
        /// <summary>
        /// Исправляет проблему
        /// </summary>
        CheckResult Fix(Dictionary<string, object> param);
        /// <summary>
        /// Если этот медод вернет true, программа будет предлагать пользователю исправить проблему
        /// </summary>
        bool NeedFix();

    }
}
