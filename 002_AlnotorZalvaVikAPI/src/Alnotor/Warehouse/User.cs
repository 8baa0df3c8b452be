using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Пользователь
    /// </summary>
    public class User : Expandable
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Barcode { get; set; }

        /// <summary>
        /// Имя группы пользователя
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Склады пользователя через запятую
        /// </summary>
        public string WarehouseIdsString { get; set; }

        /// <summary>
        /// Склады пользователя (изменения пишутся в WarehouseIdsString)
        /// </summary>
        [JsonIgnore]
        public Collection<string> WarehouseIds
        {
            get { return new WarehouseIdList(this); }
        }

        class WarehouseIdList : Collection<string>
        {
            readonly User _user;

            public WarehouseIdList(User user)
            {
                _user = user;
                if (!string.IsNullOrEmpty(user.WarehouseIdsString))
                    foreach (string id in user.WarehouseIdsString.Split(','))
                        base.InsertItem(Count, id);
            }

            protected override void InsertItem(int index, string item)
            {
                base.InsertItem(index, item);
                _user.WarehouseIdsString = string.Join(",", this);
            }
        }

        /// <summary>
        /// Заменяет пароль и штрихкод пользователя их хэшами для хранения
        /// </summary>
        public void Encrypt()
        {
            SetAuthorizationHash(Password, Barcode);
        }

        /// <summary>
        /// Склад пользователя по номеру в WarehouseIds (склад конфигурации, иначе склад с этим id)
        /// </summary>
        public Warehouse GetWarehouse(int index)
        {
            string id = WarehouseIds[index];
            return Environment.Warehouses.FirstOrDefault(w => w.Id == id) ?? new Warehouse { Id = id, Name = id };
        }

        /// <summary>
        /// Хэш пароля для проверки входа
        /// </summary>
        [JsonProperty]
        internal string PasswordHash { get; set; }

        /// <summary>
        /// Хэш штрихкода для проверки входа
        /// </summary>
        [JsonProperty]
        internal string BarcodeHash { get; set; }

        /// <summary>
        /// Задаёт пароль и штрихкод пользователя и их хэши
        /// </summary>
        public void SetAuthorizationHash(string password, string barcode)
        {
            Password = password;
            Barcode = barcode;
            PasswordHash = MD5.CreatePassword(password);
            BarcodeHash = MD5.CreatePassword(barcode);
        }

        /// <summary>
        /// Проверка пароля пользователя
        /// </summary>
        public bool CheckPassword(string password)
        {
            if (PasswordHash == null)
                SetAuthorizationHash(Password, Barcode);
            return PasswordHash == MD5.CreatePassword(password);
        }
    }

    public class UserCollection : Collection<User>
    {
        public User FindById(string id)
        {
            return this.FirstOrDefault(u => u.Id == id);
        }

        public User FindByName(string name)
        {
            return this.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Пользователи с этим паролем (хэшем пароля, как он хранится)
        /// </summary>
        public UserCollection FindByPassword(string password)
        {
            var users = new UserCollection();
            foreach (var user in this.Where(u => u.Password == password))
                users.Add(user);
            return users;
        }

        /// <summary>
        /// Пользователь с этим штрихкодом
        /// </summary>
        public User FindByBarcode(string barcode)
        {
            return this.FirstOrDefault(u => !string.IsNullOrEmpty(u.Barcode) && u.Barcode == barcode);
        }
    }

    /// <summary>
    /// Группа пользователей
    /// </summary>
    public partial class UserGroup
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool BatchMode { get; set; }

        public string OnStartHandlerName { get; set; }

        public string OnFinishHandlerName { get; set; }

        public bool ServerSideInventory { get; set; }

        public StringCollection DocumentTypeNames { get; set; } = new StringCollection();

        /// <summary>
        /// Пользователи группы
        /// </summary>
        [JsonIgnore]
        public UserCollection Users
        {
            get
            {
                var users = new UserCollection();
                foreach (var user in Authorization.Users.Where(u => string.Equals(u.GroupName, Name, StringComparison.OrdinalIgnoreCase)))
                    users.Add(user);
                return users;
            }
        }
    }

    public class UserGroupCollection : Collection<UserGroup>
    {
        public UserGroup FindById(string id)
        {
            return this.FirstOrDefault(g => g.Id == id);
        }

        public UserGroup FindByName(string name)
        {
            return this.FirstOrDefault(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Хэш паролей
    /// </summary>
    public static class MD5
    {
        /// <summary>
        /// MD5 строки (как CreatePassword)
        /// </summary>
        public static string ComputeMD5HashFromString(string value)
        {
            return CreatePassword(value);
        }

        /// <summary>
        /// MD5 строки в UTF-8 как Guid из 16 байт хэша
        /// </summary>
        public static Guid Digest(string value)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? "")));
        }

        /// <summary>
        /// Хэш - MD5 пустой строки (пароль не задан)
        /// </summary>
        public static bool IsMD5FromEmptyString(string hash)
        {
            return string.Equals(hash, CreatePassword(""), StringComparison.OrdinalIgnoreCase)
                || string.Equals(hash, Digest("").ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// MD5 строки в UTF-8 шестнадцатеричными цифрами; пустая строка для null
        /// </summary>
        public static string CreatePassword(string value)
        {
            if (value == null)
                return "";
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value));
                var sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// Пользователи и группы базы (файл users.json)
    /// </summary>
    public class Authorization
    {
        private const string FileName = "users.json";

        private class Data
        {
            public UserCollection Users { get; set; } = new UserCollection();
            public UserGroupCollection Groups { get; set; } = new UserGroupCollection();
            public int Version { get; set; }
        }

        private static Data _data = new Data();

        public static UserCollection Users
        {
            get { return _data.Users; }
        }

        public static UserGroupCollection Groups
        {
            get { return _data.Groups; }
        }

        /// <summary>
        /// Версия пользователей и групп: растёт при каждом сохранении
        /// </summary>
        public static int Version
        {
            get { return _data.Version; }
        }

        internal static void Load()
        {
            _data = StorageManager.ReadFile<Data>(FileName) ?? new Data();
        }

        public static void Persist()
        {
            _data.Version++;
            StorageManager.WriteFile(FileName, _data);
        }
    }
}
