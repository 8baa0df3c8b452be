/*
 * Exposes a Cell through settable properties that read and write the wrapped Cell directly, plus a
 * WarehouseId held only on the wrapper. GetItem returns that same Cell, so edits made through the
 * wrapper are visible on it.
 */
using System.Collections.Generic;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1
{
  public class CellWrapper
  {
    private Cell _cell;

    public CellWrapper()
    {
      // A fresh Cell gives the property setters a target when the wrapper is created empty.
      this._cell = new Cell();
    }

    public CellWrapper(Cell cell, string warehouseId)
    {
      this._cell = cell;
      this.WarehouseId = warehouseId;
    }

    public string WarehouseId { get; set; }

    public string Id
    {
      get { return this._cell.Id; }
      set { this._cell.Id = value; }
    }

    public string Barcode
    {
      get { return this._cell.Barcode; }
      set { this._cell.Barcode = value; }
    }

    public string Description
    {
      get { return this._cell.Description; }
      set { this._cell.Description = value; }
    }

    public string Name
    {
      get { return this._cell.Name; }
      set { this._cell.Name = value; }
    }

    public Cell GetItem()
    {
      return this._cell;
    }

    public IDictionary<string, object> FieldsEngDictionary
    {
      // The cast requires the wrapped Cell to be an Expandable.
      get { return ((Expandable)this._cell).FieldsEngDictionary; }
    }
  }
}
