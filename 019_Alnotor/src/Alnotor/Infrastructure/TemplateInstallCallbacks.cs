using System;
using System.IO;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Действия после того, как база, установленная по шаблону, добавлена в список.
    /// </summary>
    public class TemplateInstallCallbacks
    {
        readonly AppDescriptionTemplateReference template;

        public TemplateInstallCallbacks(AppDescriptionTemplateReference template)
        {
            this.template = template;
        }

        /// <summary>
        /// Записывает в журнал базы, из какого шаблона она установлена.
        /// </summary>
        public void OnAfterInstall(AppInstance instance, AppInstanceSettings settings, bool silent)
        {
            string path = Path.Combine(instance.Folders.MainLogFolder, "install.log");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, string.Format("{0:s} {1} {2} ({3}), mode {4}{5}", DateTime.Now, instance.Name,
                template.AppDescription.GetDisplayString(), Path.GetFileName(template.TemplateFileName), settings.Mode, System.Environment.NewLine));
        }
    }
}
