namespace Alnotor.Warehouse
{
    public partial class UserGroup
    {
        /// <summary>
        /// Типы документов группы из конфигурации базы, открытой клиентом. hideDemo: скрыть демонстрационные
        /// (в конфигурации у типа документа нет такого признака, скрывать нечего)
        /// </summary>
        public DocumentTypeCollection GetDocumentTypes(bool hideDemo)
        {
            DocumentTypeCollection types = new DocumentTypeCollection();
            Environment env = Compact.Environment.Current;
            if (env == null)
                return types;
            foreach (DocumentType type in env.DocumentTypes)
            {
                if (DocumentTypeNames.Contains(type.Name))
                    types.Add(type);
            }
            return types;
        }
    }
}
