using Alnotor.Security;

namespace Alnotor.Warehouse
{
    public partial class UserGroup
    {
        /// <summary>
        /// Роль группы
        /// </summary>
        public RoleUserGroup Role { get; set; }
    }
}
