/*
 * Describes a plugin that splits extra tables. It is configured through properties for the table
 * name, the splitting column, a slice expression, an error behaviour, an enabled flag and an ID,
 * and the visible ones carry translated descriptions. The error behaviour is held as a
 * TableErrorEnumBehavior but read and written as a string, so designer editors and converters work
 * with enum names. Both IConnectivityBase methods ignore the action and return fixed values.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Alnotor.Warehouse;
using MultiLang;

namespace Alnotor.Connectivity.TableSlicerConnector
{
    [ComVisible(false)]
    [TR.ml_DisplayTypeName("BNKeXw-1", "Plugin for splitting additional tables")]
    public class TableSlicerConnector : IPlugin, IConnectivityBase
    {
        #region Реализация специального интерфейса IConnectivityBase

        /// ------------------------------------------------------------------------
        /// <summary>
        /// Получает отображаемый текст в инспекторе в редакторе
        /// </summary>
        /// ------------------------------------------------------------------------
        public string GetDisplayTextForAction(Alnotor.Warehouse.InvokeMethodAction action)
        {
            // The action is not read, so the inspector gets empty text for any action.
            return "";
        }

        /// ------------------------------------------------------------------------
        /// <summary>
        /// Получает тип, используемый во время выполнения 
        /// </summary>
        /// <param name="action">Текущее действие</param>
        /// <returns>Тип для результата действия</returns>
        /// ------------------------------------------------------------------------
        public System.Type GetResultType(Alnotor.Warehouse.InvokeMethodAction action)
        {
            // No result type is reported, whatever the action.
            return null;
        }
        #endregion
        
        #region Параметры плагина и конфигурация

        [TR.ml_Description("BNKeYQ-2", "Name of the table")]
        public string TableName { get; set; }

        [TR.ml_Description("BNKeYg-3", "The name of the column by which the division takes place")]
        public string TableColumn { get; set; }

        [TR.ml_Description("BNKeYw-4", "The expression according to which the table for the return to the device is determined")]
        public string SliceExpression { get; set; }

        /// <summary>
        /// The editor and converter are named by assembly-qualified strings and resolved at design
        /// time, so this assembly needs no reference to the one that holds them.
        /// </summary>
        [Editor("Alnotor.Connectivity.TableSlicerConnector.TableErrorEnumBehaviorEditor, Alnotor.Connectivity.TableSlicerConnector.Panel", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter("Alnotor.Connectivity.TableSlicerConnector.TableErrorEnumBehaviorConverter, Alnotor.Connectivity.TableSlicerConnector.Panel")]
        [TR.ml_Description("BNKeYw-5", "Behavior in case of some errors in the correlation of tables")]
        public string OnErrorBehaviour
        {
            get
            {
                return _onErrorBehaviour.ToString();
            }
            set
            {
                // Parsing ignores case, so "fulltable" gives FullTable; a null value or a name not
                // in the enum throws and leaves the old value in place.
                _onErrorBehaviour = (TableErrorEnumBehavior)Enum.Parse(typeof(TableErrorEnumBehavior), value, true);
            }
        }
        /// <summary>
        /// Until the setter runs, this holds FullTable, the zero value, so the getter returns
        /// "FullTable".
        /// </summary>
        TableErrorEnumBehavior _onErrorBehaviour;

        /// <summary>
        /// Признак того, нужно ли включать коннектор при расчете модели данных.
        /// </summary>
        [Browsable(false)]
        public bool Enabled { get; set; }

        [TR.ml_Description("BNKeYw-6", "ID.")]
        public string Id { get; set; }

        #endregion
    }
    public enum TableErrorEnumBehavior
    {
        /// <summary>
        /// Полное скачивание таблицы.
        /// </summary>
        FullTable,
        /// <summary>
        /// Ничего не делать.
        /// </summary>
        None
    }
}
