using System;
using Microsoft.Win32;
using Zalleren.Login;
using Zalleren.Login.Models;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    /// <summary>
    /// SvrCommsClientHost MASTERPORT SLAVEPORT CASE: part 025's SocketConnection on 127.0.0.1, secured
    /// and authenticated as ServerConnection.CreateSecureSocketConnection does; prints what came back.
    /// </summary>
    public static class Program
    {
        private static SocketConnection Secure(int port, out Func<string> challenge)
        {
            string authDateTime = null;
            challenge = () => authDateTime;
            var connection = new SocketConnection();
            connection.MessageReceivedEvent += (s, e) =>
            {
                if (e.Message.GetValue("Action") == "004")
                    authDateTime = e.Message.GetValue("AuthDateTime");
            };
            connection.Connect("127.0.0.1", port);
            Console.WriteLine("secured " + connection.SecureConnection());
            return connection;
        }

        public static void Main(string[] args)
        {
            // A client ID the server holds no key for: the master's SecureConnection gets its key
            // handed over (roaming); the slave's then proves the key it holds.
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryFunctions.GetRegistryKey(@"Software\Zalleren Access")))
                key.SetValue("ClientID", Guid.NewGuid().ToString());
            int masterPort = int.Parse(args[0]), slavePort = int.Parse(args[1]);
            Func<string> challenge;
            switch (args[2])
            {
                case "login":
                    var master = Secure(masterPort, out challenge);
                    Console.WriteLine("authenticated " + master.Authenticate(challenge()) + " " + ServerConnection.MasterKey);
                    var slave = Secure(slavePort, out challenge);
                    Console.WriteLine("authenticated " + slave.Authenticate(challenge()) + " " + ServerConnection.MasterKey);
                    // The request as Logon.StartLoginProcess sends it.
                    var message = new Message();
                    message.SetValue("messageType", "loginRequest_V2");
                    message.SetValue("username", "admin");
                    message.SetValue("password", "wrong");
                    var reply = master.SendSync(message);
                    Console.WriteLine("result " + (LoginResult)int.Parse(reply.GetValue("result")) + " " + LoginServerMessage.Processor(new LoginServerMessage(), reply).LoginResult);
                    break;
                case "other-challenge":
                    Console.WriteLine("authenticated " + Secure(masterPort, out challenge).Authenticate(challenge() + "0"));
                    break;
                case "unknown-master":
                    ServerConnection.MasterKey = Guid.NewGuid().ToString();
                    Console.WriteLine("authenticated " + Secure(slavePort, out challenge).Authenticate(challenge()));
                    break;
            }
            // The sockets stay open until the test closes this process's input.
            Console.WriteLine("done");
            Console.Out.Flush();
            Console.ReadLine();
            // The client's receive loops would keep the process alive.
            Environment.Exit(0);
        }
    }
}
