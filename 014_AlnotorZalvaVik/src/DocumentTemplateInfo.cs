using System;
using System.Collections.ObjectModel;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Шаблон обмена документа: секции (шапка документа, строки, таблицы) с полями
    /// </summary>
    public class DocumentTemplateInfo
    {
        public DocumentTemplateInfo(string name)
        {
            Name = name;
            Sections = new DocumentTemplateSectionInfoCollection();
        }

        public string Name { get; set; }

        public DocumentTemplateSectionInfoCollection Sections { get; private set; }
    }

    public class DocumentTemplateSectionInfoCollection : Collection<DocumentTemplateSectionInfo>
    {
        /// <summary>
        /// Секция по имени; null, если такой нет
        /// </summary>
        public DocumentTemplateSectionInfo this[string name]
        {
            get
            {
                foreach (DocumentTemplateSectionInfo section in this)
                    if (section.Name == name)
                        return section;
                return null;
            }
        }
    }

    /// <summary>
    /// Секция шаблона
    /// </summary>
    public class DocumentTemplateSectionInfo
    {
        public DocumentTemplateSectionInfo(string name)
        {
            Name = name;
            OriginalNameValue = name;
            Items = new DocumentTemplateItemInfoCollection();
        }

        public string Name { get; set; }

        /// <summary>
        /// Имя секции, как оно записано в файле шаблона
        /// </summary>
        public string OriginalNameValue { get; set; }

        public DocumentTemplateItemInfoCollection Items { get; private set; }

        /// <summary>
        /// Строка листа, с которой начинаются строки секции (Excel)
        /// </summary>
        public int StartRowIndex { get; set; }
    }

    public class DocumentTemplateItemInfoCollection : Collection<DocumentTemplateItemInfo>
    {
    }

    /// <summary>
    /// Поле секции шаблона
    /// </summary>
    public class DocumentTemplateItemInfo
    {
        public DocumentTemplateItemInfo(DocumentTemplateSectionInfo section, string name)
            : this(section, name, name)
        {
        }

        public DocumentTemplateItemInfo(DocumentTemplateSectionInfo section, string name, string alias)
        {
            Section = section;
            Name = name;
            OriginalNameValue = name;
            Alias = alias;
        }

        public DocumentTemplateSectionInfo Section { get; private set; }

        public string Name { get; set; }

        /// <summary>
        /// Поле, как оно записано в файле шаблона ({...})
        /// </summary>
        public string OriginalNameValue { get; set; }

        public string Alias { get; set; }

        /// <summary>
        /// Ширина колонки (фиксированная длина значения), 0 - не задана
        /// </summary>
        public int ColumnSize { get; set; }

        /// <summary>
        /// Ячейка поля на листе шаблона (Excel)
        /// </summary>
        public int Row { get; set; }
        public int Column { get; set; }
    }
}
