namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Operator as shown in a list: user id, names and display name.
    /// </summary>
    public class ListOperator
    {
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string DisplayName { get; set; }
    }
}
