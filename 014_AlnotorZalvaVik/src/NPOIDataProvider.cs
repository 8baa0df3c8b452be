/*
 * Reads the first sheet of a workbook loaded through an ExcelConverter, returning one row per
 * RetrieveData call. InitExchange must succeed first: it sets the row range and a column window.
 * RetrieveData then walks that window and advances the current row, which LastDataPosition
 * reports.
 */
using System;
using System.Collections;
using NPOI.SS.UserModel;

namespace Alnotor.ZalvaVik
{
	public class NPOIDataProvider : FileBasedDataProviderBase
	{
		private ExcelConverter _converter;

		private IWorkbook _book;
		private ISheet _sheet;

		private int _nCurrentRow;
		private int _nLastRow;

		private int _nFirstColumn;
		private int _nLastColumn;

		private int lastDataPos = -1;

		public NPOIDataProvider(ExcelConverter converter)
		{
			_converter = converter;
			Id = "excel";
		}

		public override bool InitExchange(string initializationString, ExchangeDirection direction, int firstRow = 0, FirstLastColumn firstLastColumn = null)
		{
			try
			{
				if (!base.InitExchange(initializationString, direction))
					return false;
				// Directions Both and To fail, so only reading initializes the provider.
				if (direction == ExchangeDirection.Both)
					return false;
				if (direction == ExchangeDirection.To)
					return false;

				_book = _converter.GetWorkbook(Filename);
				_sheet = _book.GetSheetAt(0);
				_nCurrentRow = _sheet.FirstRowNum;
				_nLastRow = _sheet.LastRowNum;

				int nCurrent_row = _nCurrentRow;

				// An out-of-range firstRow falls back to the first row. It only chooses the row
				// that defines the columns; reading still starts at FirstRowNum.
				if (firstRow >= _nCurrentRow && firstRow <= _nLastRow)
				{
					nCurrent_row = firstRow;
				}
				IRow row = _sheet.GetRow(nCurrent_row);

				_nFirstColumn = row.FirstCellNum;
				// NPOI's LastCellNum is one past the last cell, which matches the exclusive bound
				// in RetrieveData.
				_nLastColumn = row.LastCellNum;

				if (firstLastColumn != null)
				{
					_nFirstColumn = firstLastColumn.FirstColumn;
					_nLastColumn = firstLastColumn.LastColumn;
				}

				IsInited = true;
			}
			catch (Exception ex)
			{
				// Any failure leaves the provider uninitialized, including a missing row at the
				// chosen index.
				IsInited = false;
				Log.Write("NPOIDataProvider::InitExchange failed", ex);
			}

			return IsInited;
		}

		public override FirstLastColumn GetFirstAndLastColumn()
		{
			return new FirstLastColumn() { FirstColumn = _nFirstColumn, LastColumn = _nLastColumn };
		}
		public override int LastDataPosition
		{
			get
			{
				return lastDataPos;
			}
		}

		public override object RetrieveData(params object[] parameters)
		{
			ArrayList res = null;

			bool includeEmptyCells = true;
			// When given, parameters[0] must be a bool. False skips missing cells, so the list can
			// be shorter than the window.
			if ((parameters != null) && (parameters.Length > 0))
				includeEmptyCells = (bool)parameters[0];

			try
			{
				// Past the last row, null is returned to signal the end of the data.
				if (_nCurrentRow <= _nLastRow)
				{
					lastDataPos = _nCurrentRow;
					IRow row = _sheet.GetRow(_nCurrentRow);

					res = new ArrayList();

					// A window from 0 to 4 yields four entries.
					for (int i = _nFirstColumn; i < _nLastColumn; i++)
					{
						ICell cell = (row != null) ? row.GetCell(i) : null;
						if ((cell != null) || includeEmptyCells)
							res.Add(cell);
					}
					_nCurrentRow++;
				}
			}
			catch (Exception ex)
			{
				res = null;
				Log.Write("NPOIDataProvider::RetrieveData failed", ex);
			}

			return res;
		}

		public override bool SendData(object value, params object[] parameters)
		{
			return base.SendData(value, parameters);
		}

		public override void CloseExchange()
		{
			if (_book != null)
				_book.Close();
			base.CloseExchange();
		}
	}
}
