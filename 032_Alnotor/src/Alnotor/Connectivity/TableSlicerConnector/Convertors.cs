/*
 * Binds the shared enum editor and string converter to TableErrorEnumBehavior, giving the types
 * that the OnErrorBehaviour property names for design-time editing.
 */
using System.Drawing.Design;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Design;

namespace Alnotor.Connectivity.TableSlicerConnector
{
    class TableErrorEnumBehaviorEditor : EnumTypeEditor
    {
        public TableErrorEnumBehaviorEditor()
            : base(typeof(TableErrorEnumBehavior))
        { }
    }

    class TableErrorEnumBehaviorConverter : StringEnumConverter
    {
        public TableErrorEnumBehaviorConverter()
            : base(typeof(TableErrorEnumBehavior))
        { }
    }
}
