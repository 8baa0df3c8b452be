namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Документы клиента: типы документов, с которыми работает вошедший пользователь
    /// </summary>
    public static class DocumentStorage
    {
        private static DocumentTypeCollection descriptions = new DocumentTypeCollection();

        /// <summary>
        /// Типы документов, открытые главным экраном
        /// </summary>
        public static DocumentTypeCollection Descriptions
        {
            get { return descriptions; }
        }

        /// <summary>
        /// Загружает описания типов документов пользователя
        /// </summary>
        public static void UpdateDescriptions(DocumentTypeCollection types)
        {
            descriptions = types ?? new DocumentTypeCollection();
        }
    }
}
