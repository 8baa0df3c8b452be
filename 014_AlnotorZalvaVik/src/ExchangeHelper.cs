using System;
using System.Collections.Generic; // List
using System.CodeDom.Compiler;
using System.IO; // File
using System.Reflection;
using System.Text;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik
{
	/// <summary>
	/// Некоторые методы вынесенные отдельно для модификации пользователем
	/// </summary>
	public static class ExchangeHelper
	{
		/// <summary>
		/// Сбилдит код и заполнит в сборке ссылки из текущей сборки и ее зависимостей
		/// </summary>
		/// <param name="code">Код</param>
		/// <param name="listExcludeAssemblies">Имена сборок в текущей, которые НЕ надо включать в новую</param>
		/// <returns>Сборка</returns>
		public static Assembly BuildAssembly(string code, List<string> listExcludeAssemblies)
		{
			CompilerParameters cp = new CompilerParameters();
			cp.GenerateExecutable = false;
			cp.GenerateInMemory = true;
			cp.IncludeDebugInformation = true;
			cp.TempFiles = new TempFileCollection(Path.GetTempPath(), true);

			// тут если это выполнен build для .exe или .service - не доступен путь, делаем через CodeBase
			Assembly asBase =  (typeof(global::Alnotor.ZalvaVik.ExchangeHelper)).Assembly;
			Log.Write("ass = " + asBase.FullName);

			if (string.IsNullOrEmpty(asBase.Location))
			{
				string path = new Uri(asBase.CodeBase).LocalPath;
				if (!cp.ReferencedAssemblies.Contains(path))
					cp.ReferencedAssemblies.Add(path);
			}
			else
			{
				if (!cp.ReferencedAssemblies.Contains(asBase.Location))
					cp.ReferencedAssemblies.Add(asBase.Location);
			}

			AssemblyName[] assNames = (typeof(global::Alnotor.ZalvaVik.ExchangeHelper)).Assembly.GetReferencedAssemblies();
			foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
			{
				bool bFind = false;
				foreach (AssemblyName assName in assNames)
					if (assName.FullName == ass.FullName)
					{
						bFind = true;
						break;
					}

				if (bFind)
				{
					if (listExcludeAssemblies != null)
					{
						string asmName = ass.GetName().Name;
						if (listExcludeAssemblies.Contains(asmName))
							continue;
					}

					try
					{ 
						if (string.IsNullOrEmpty(ass.Location))
						{
							string path = new Uri(ass.CodeBase).LocalPath;

							if (cp.ReferencedAssemblies.Contains(path))
								continue;

							if (NeedAddAssembly(ass))
							{
								Log.Write("ass = " + ass.FullName);
								cp.ReferencedAssemblies.Add(path);
							}
						}
						else
						{
							if (cp.ReferencedAssemblies.Contains(ass.Location))
								continue;

							if (NeedAddAssembly(ass))
							{
								Log.Write("ass = " + ass.FullName);
								cp.ReferencedAssemblies.Add(ass.Location);
							}
						}
					}
					catch(NotSupportedException)
					{
						// у динамических сборок нет пути - пропускаем
					}
				}
			}

			Microsoft.CSharp.CSharpCodeProvider csc = new Microsoft.CSharp.CSharpCodeProvider();

			CompilerResults cr = csc.CompileAssemblyFromSource(cp,code);
			if (cr.Errors.HasErrors)
			{ 
				StringBuilder sb = new StringBuilder("Compiler Errors :\r\n");
				foreach (CompilerError err in cr.Errors)
				{
					sb.AppendFormat("Line {0},{1}\t: {2}\n",err.Line, err.Column, err.ErrorText);
				}

				Log.Write(sb.ToString());

				return null;
			}

			return cr.CompiledAssembly;
		}

		private static bool NeedAddAssembly(Assembly ass)
		{
			if (ass.FullName == "mscorlib") 
			{
				return true;
			}
			
			if (ass.FullName.StartsWith("Alnotor"))
			{
				return true;
			}

			if (ass.FullName.StartsWith("System"))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Загружает сборку из .dll или компилирует исходный код из файла
		/// и создает экземпляр первого типа, совместимого с T.
		/// </summary>
		/// <typeparam name="T">Тип класса</typeparam>
		/// <param name="fileName">Имя файла</param>
		/// <param name="listExcludeAssemblies">Имена сборок в текущей, которые НЕ надо включать в новую</param>
		/// <returns>Класс</returns>
		public static T GetClassFromAssembly<T> (string fileName,
													List<string> listExcludeAssemblies) where T : class
		{
			if (!File.Exists(fileName))
				return null;

			Assembly ass = null;

			if (Path.GetExtension(fileName).ToLower() == ".dll")
			{
				ass = Assembly.LoadFile(fileName);
			}
			else
			{
				string code = null;
				using(StreamReader sr = new StreamReader(fileName))
				{
					code = sr.ReadToEnd();
				}

				if(string.IsNullOrEmpty(code))
					return null;

				ass = ExchangeHelper.BuildAssembly(code, listExcludeAssemblies);
			}

			if (ass == null)
				return null;

			foreach (Type t in ass.GetTypes())
			{
					if (typeof(T).IsAssignableFrom(t))
					{
						// Создаем экземпляр и возвращаем
						return (T) Activator.CreateInstance(t);
					}
			}

			return null;
		}

		#region extension function for TypeCode 
		internal static string ToLowerInternal(this TypeCode fieldType)
		{
			return fieldType.ToString().ToLower();
		}
		internal static string ToLowerInternal(this string fieldType)
		{
			return fieldType.ToLower();
		}

		#endregion

		/// <summary>
		/// Устанавливает значение свойства как decimal или double в зависимости от типа свойства
		/// </summary>
		/// <param name="documentItem">Строка документа</param>
		/// <param name="propertyName">Имя поля</param>
		/// <param name="value">Значение</param>
		internal static void SetDecimalOrDoubleInternal(this DocumentItem documentItem, string propertyName, double value )
		{
			PropertyInfo pi = documentItem.GetType().GetProperty(propertyName);
			if(pi != null)
			{
				object objVal = null;
				if(pi.PropertyType.Name.ToLower() == "decimal")
				{
					objVal = Convert.ToDecimal(value);
				}
				else  // double and other
				{
					objVal = value;
				}

				pi.SetValue(documentItem, objVal, null);
			}
		}
		/// <summary>
		/// Метод пытается вычленить целочисленное значение путем раздления строки по разделителю и выбора нужного элемента
		/// В случае неудачи возвращаем -1
		/// </summary>
		/// <param name="value">Обьект строка</param>
		/// <param name="index">Индекс с разделения</param>
		/// <param name="separator">Сепаратор</param>
		/// <returns>Значение</returns>
		public static int IntFromSplitedString(string value, int index, char separator = '-')
		{
			int res = -1;
			string strVal = value;

			if (!string.IsNullOrEmpty(strVal))
			{
				string[] splited = strVal.Split(separator);
				if (splited != null && splited.Length > index)
				{
					if (!Int32.TryParse(splited[index], out res))
						res = -1;
				}
			}

			return res;
		}

		/// <summary>
		/// Проверка на совпадение одного из возможных имен
		/// </summary>
		/// <param name="names">Имена каждое из которых вполне может подойти</param>
		/// <param name="testName">Проверяемое имя</param>
		/// <returns>Результат</returns>
		public static bool CheckName (string names, string testName)
		{
			string[] nameArray = names.Split('|');

			testName = testName.ToLower();

			foreach (string name in nameArray)
			{
				if (name.ToLower() == testName)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Документ ли
		/// </summary>
		/// <param name="name">Полное имя</param>
		/// <returns>Результат</returns>
		public static bool IsDocumentTableName(this string name)
		{
			return !name.IsDocumentName() && !name.IsEnds("Items");
		}

		/// <summary>
		/// Проверка на распространенное имя, для предотвращения ошибок
		/// </summary>
		/// <param name="name">Полное имя</param>
		/// <returns>Результат</returns>
		public static bool IsDocumentName(this string name)
		{
			return IsEqualsOneOf(name, "Document", "Документ");
		}

		/// <summary>
		/// Совпадение в одним из вариантов
		/// </summary>
		/// <param name="value">Исходное</param>
		/// <param name="names">Варианты</param>
		/// <returns>рез</returns>
		public static bool IsEqualsOneOf(this string value, params string [] names)
		{
			bool rez = false;
			foreach (string name in names)
			{
				if(String.Compare(name, value, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					rez = true;
					break;
				}
			}

			return rez;
		}

		/// <summary>
		/// Начинается ли строка с одного из вариантов
		/// </summary>
		/// <param name="value">Исходное</param>
		/// <param name="names">Варианты</param>
		/// <returns>рез</returns>
		public static bool IsStarts(this string value, params string[] names)
		{
			bool rez = false;
			foreach (string name in names)
			{
				if (value.StartsWith(name, StringComparison.InvariantCultureIgnoreCase))
				{
					rez = true;
					break;
				}
			}

			return rez;
		}

		/// <summary>
		/// Заканчивается ли строка одним из вариантов
		/// </summary>
		/// <param name="value">Исходное</param>
		/// <param name="names">Варианты</param>
		/// <returns>рез</returns>
		public static bool IsEnds(this string value, params string[] names)
		{
			bool rez = false;
			foreach (string name in names)
			{
				if (value.EndsWith(name, StringComparison.InvariantCultureIgnoreCase))
				{
					rez = true;
					break;
				}
			}

			return rez;
		}

		/// <summary>
		/// Имя таблицы документа без префикса "Table." или "Таблица."
		/// </summary>
		/// <param name="fullName">Полное имя</param>
		/// <returns>Имя таблицы</returns>
		public static string GetDocumentTableNameOnly(string fullName)
		{
			if (fullName.IsStarts("Table."))
			{
				return fullName.Substring(6);
			}

			if (fullName.IsStarts("Таблица."))
			{
				return fullName.Substring(8);
			}

			return fullName;
		}

		/// <summary>
		/// Убирает обрамляющие фигурные скобки и кавычки
		/// </summary>
		/// <param name="value">Исходное</param>
		/// <returns>Строка без обрамления</returns>
		public static string TrimBracesAndQuotes(this string value)
		{
			string rez = value;
			if (!string.IsNullOrEmpty(rez))
			{
				while (rez.Length >= 2 &&
					((rez.StartsWith("{") && rez.EndsWith("}")) || (rez.StartsWith("\"") && rez.EndsWith("\""))))
				{
					rez = rez.Substring(1, rez.Length - 2);
				}
			}

			return rez;
		}

        #region Backup

		/// <summary>
		/// Перемещает файл в папку архива, добавляя к имени дату и время.
		/// </summary>
		/// <param name="archiveFolder">Место сохранения старого файла</param>
		/// <param name="file">Перемещаемый файл с полным путем</param>
		public static void BackupFile(string archiveFolder, string file)
		{
			if (archiveFolder == null || archiveFolder == "")
			{ 
				return;
			}

			if (!Directory.Exists(archiveFolder))
			{
				Directory.CreateDirectory(archiveFolder);
			}

			File.Copy(file, Path.Combine(archiveFolder, DateTime.Now.ToString(("dd.MM.yy HH.mm")) + " " + Path.GetFileName(file)), true);
			File.Delete(file);
		}

		/// <summary>
		/// Возвращает путь к первой существующей из двух папок, если ни одной нет - создает первую
		/// </summary>
		/// <param name="basePath">Базовый путь</param>
		/// <param name="folderNameA">первое возможное</param>
		/// <param name="folderNameB">второе возможное</param>
		/// <returns>Путь к папке</returns>
		public static string DirectorySwitcher(string basePath, string folderNameA, string folderNameB)
		{
			string rez = Directory.Exists(Path.Combine(basePath, folderNameA))
				? Path.Combine(basePath, folderNameA)
				: Directory.Exists(Path.Combine(basePath, folderNameB))
					? Path.Combine(basePath, folderNameB)
					: Path.Combine(basePath, folderNameA);

			if (!Directory.Exists(rez))
				Directory.CreateDirectory(rez);

			return rez;
		}

		/// <summary>
		/// Возвращает путь к первому существующему из двух файлов
		/// </summary>
		/// <param name="basePath">Где лежит</param>
		/// <param name="fileNameA">Имя, проверяется первым</param>
		/// <param name="filenameB">В случае второе, если оба нет то возврат первого имени с путем</param>
		/// <returns>который из имен подходит или первый</returns>
		public static string FileSwitcher(string basePath, string fileNameA, string filenameB)
		{
			if (!File.Exists(Path.Combine(basePath, fileNameA)))
			{
				if (!File.Exists(Path.Combine(basePath, filenameB)))
					return Path.Combine(basePath, fileNameA);
				return Path.Combine(basePath, filenameB);
				
			}
			return Path.Combine(basePath, fileNameA);
		}

        #endregion
    }
}
