namespace Zalleren.Login
{
    /// <summary>
    /// What the server tells a client in its serverInfo reply: the database connection string and
    /// whether the application asked for is licensed.
    /// </summary>
    public class ServerConfig
    {
        public ServerConfig(Message message)
        {
            ConnectionString = message.GetValue("connectionString", "");
            IsLicenced = bool.TryParse(message.GetValue("licenced"), out var licenced) && licenced;
        }

        public string ConnectionString { get; private set; }

        public bool IsLicenced { get; private set; }
    }
}
