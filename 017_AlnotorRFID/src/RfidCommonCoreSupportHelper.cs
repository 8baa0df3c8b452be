using System;
using System.Collections.Generic;
using System.Linq;
using Alnotor.Warehouse;

namespace Alnotor.RFID
{
	/// <summary>
	/// Реализация для загрузки модулей поддержки реализующих Alnotor.RFID.IRfidCommonCoreSupport
	/// </summary>
	public static class RfidCommonCoreSupportHelper
	{
		private static readonly object locker = new object();
		/// <summary>
		/// Получить поддержку Rfid API для целевой ОС
		/// </summary>
		public static IRfidCommonCoreSupport RfidCommonCoreSupport
		{
			get
			{
				lock (locker)
				{
					if (isLoadedRfidCommonCoreSupport == false)
						CreateRfidCommonCoreSupport();
				}
				return rfidCommonCoreSupport;
			}
		}

		private static bool isLoadedRfidCommonCoreSupport;
		private static IRfidCommonCoreSupport rfidCommonCoreSupport;

		//в момент обхода сборок Assembly.LoadFile еще не приводит к загрузке сборок, поэтому набор сборок нужно указать в явном виде
		private static readonly HashSet<string> assembliesContainingImplementationIRfidCommonCoreSupport = new HashSet<string>
		{
			"Alnotor.RFID.Compact",
			"Alnotor.ZalvaVik"
		};

		private static void CreateRfidCommonCoreSupport()
		{
			try
			{
				//Загрузка поддержки RFID
				var assemblyAssemblyToScan = AppDomain.CurrentDomain.GetAssemblies().Where(a => assembliesContainingImplementationIRfidCommonCoreSupport.Contains(a.GetName().Name))
				                                      .FirstOrDefault();
				var type = assemblyAssemblyToScan?.GetTypes().Where(t => typeof(IRfidCommonCoreSupport).IsAssignableFrom(t))
				                                 .FirstOrDefault();

				if (type != null)
				{
					rfidCommonCoreSupport = Activator.CreateInstance(type) as IRfidCommonCoreSupport;
				}
			}
			catch(Exception ex)
			{
				Log.Write(ex);
			}
			finally
			{
				isLoadedRfidCommonCoreSupport = true;
			}
		}
	}
}
