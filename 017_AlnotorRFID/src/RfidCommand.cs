using System;
using System.Collections.Generic;
using System.Text;

using Alnotor.Core;
using Alnotor.Parsing;
using Alnotor.Parsing.Parsers;

namespace Alnotor.RFID
{
	public abstract class RfidCommand
	{
		/// <summary>
		/// Уникальный идентификатор команды
		/// </summary>
		public string Id { get { return this.id; } }
		private string id = Guid.NewGuid().ToString();

		/// <summary>
		/// Пароль доступа к тегу.
		/// </summary>
		public UInt32 AccessPassword { get; set; }

		/// <summary>
		/// Условия фильтрации
		/// </summary>
		public readonly RfidCommandParamCollection<RfidCommandWhereParam> WhereParams = new RfidCommandParamCollection<RfidCommandWhereParam>();

		//
		// Методы
		//

		/// <summary>
		/// Получить минимальную модель микросхемы, которая может быть задействована при выполнении команды. 
		/// Возвращает минимальное количество memory banks to include. Если банки не указаны 
		/// возвращается RfidChipModels.Default96bit, который предполагает, что обрабатываются все банки 96-битного тега.
		/// </summary>
		public RfidChipModel GetMinimalRfidChip(RfidBankId bankId)
		{
			RfidChipModel mention = null;
			foreach (RfidChipModel used in this.EnumerateMentionedRfidChips())
			{
				if (mention == null || used.GetBankMaxSize(bankId) < mention.GetBankMaxSize(bankId))
					mention = used;
			}

			if (mention != null)
				return mention;

			return RfidChipModels.Default96bit;
		}

		private IEnumerable<RfidChipModel> EnumerateMentionedRfidChips()
		{
			foreach (RfidCommandWhereParam condition in this.WhereParams)
			{
				if (condition.Field == KnownRfidFields.Chip && condition.Value is RfidChipModel)
					yield return condition.Value as RfidChipModel;
				else if (condition.Field == KnownRfidFields.TID)
				{
					if (condition.Value is RfidTag.TID_BANK)
						yield return (condition.Value as RfidTag.TID_BANK).ChipModel;
					else if (condition.Value is string)
						yield return RfidTag.TID_BANK.Decode(condition.Value as string).ChipModel;
				}
			}
		}

		public bool ApplyPostFilters(RfidTag tag)
		{
			//only SelectMinor since the command already executed
			foreach (RfidCommandWhereParam cond in this.WhereParams.Where(x => !x.Field.IsFixed))
			{
				if (cond.IsFalse(tag))
				{
					return false;
				}

			}

			return true;
		}



		public static RfidCommand Parse(string command)
		{
			try
			{
				return RfidCommandParserV2.Parse(command);
			}
			catch (ParsingException)
			{
				return RfidCommandParserV1.Parse(command);
			}
		}

		public abstract void Validate();

		//
		// Utility methods
		//

		/// <summary>
		/// Проверка выражений такого вида:
		/// 
		/// 	when(val)==1 and (val)==2
		///
		/// </summary>
		protected void Validate_CheckContradictingWhereConditions(
			Dictionary<RfidField, KeyValuePair<RfidCommandParam, RfidCommandWhereParam>> lookup,
			RfidCommandParam relatedParam, RfidCommandWhereParam condition)
		{
			KeyValuePair<RfidCommandParam, RfidCommandWhereParam> existing;
			if (!lookup.TryGetValue(condition.Field, out existing))
				lookup.Add(condition.Field, new KeyValuePair<RfidCommandParam, RfidCommandWhereParam>(relatedParam, condition));
			else
			{
				if (!Object.Equals(condition.Value, existing.Value.Value))
				{
					StringBuilder sbExisting = new StringBuilder(existing.Value.ToString());
					if (existing.Value != existing.Key)
						sbExisting.Append(" (READ ").Append(existing.Key.ToString()).Append(")");

					StringBuilder sbThis = new StringBuilder(condition.ToString());
					if (relatedParam != condition)
						sbThis.Append(" (READ ").Append(relatedParam.ToString()).Append(")");

					throw new ArgumentException(string.Format(SR.RFID_contradicting_where_conditions, sbExisting.ToString(), sbThis.ToString(), this));
				}
			}
		}
	}
}
