namespace Alnotor.Security
{
    /// <summary>
    /// Роли пользователей. Синонимы (Administrators/Administrator/Admins/Admin, SuperVisors/Supervisor,
    /// Operators/Operator) имеют одно значение.
    /// </summary>
    public enum RoleUserGroup
    {
        Administrators = 1,
        Administrator = Administrators,
        Admins = Administrators,
        Admin = Administrators,
        Users = 2,
        SuperVisors = 3,
        Supervisor = SuperVisors,
        Operators = 4,
        Operator = Operators,
        Agents = 5,
        Observer = 6,
        Storekeeper = 7,
        Manager = 8,
        DataExchange = 9,
        HttpInteractiveViewer = 10,
        HttpFullUser = 11
    }
}
