// Stand-in for the bank's web service: an HttpListener on a loopback address that opens the
// app's encrypted envelope, checks its Sign, hands the function to the Bank and seals the answer.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using LormeTor.Droid;
using Newtonsoft.Json;

namespace BankServer
{
    /// <summary>The request as the app's Request&lt;T&gt; sends it.</summary>
    public class Envelope
    {
        public string DeviceID { get; set; }
        public string UserName { get; set; }
        public string Token { get; set; }
        public string Sign { get; set; }
        public string Function { get; set; }
        public string DataBody { get; set; }
        public string Version { get; set; }
        public string OTK { get; set; }
        public string URS { get; set; }
        public string DI { get; set; }
    }

    /// <summary>The answer as the app's Response reads it.</summary>
    public class Answer
    {
        public int ResponseCode { get; set; }
        public string DataBody { get; set; }
        public bool Error { get; set; }
        public string UserError { get; set; }
        public string SystemError { get; set; }
    }

    public class Server
    {
        // An error answer still carries every key that the app's pages read, set to null.
        const string ErrorBody = "{\"Name\":null,\"CardName\":null,\"FirstName\":null,\"LastName\":null,\"BankName\":null,\"Karmozd\":null,\"SignID\":null,\"Description\":null,\"SignType\":null,\"OTP\":null,\"TOUT\":null,\"HavalehID\":null,\"Type\":null}";

        readonly Cryptography crypto = new Cryptography();
        readonly HttpListener listener = new HttpListener();
        readonly string privateKey;

        public Bank Bank { get; set; }

        public Server(Bank bank, string address, string keyFile)
        {
            Bank = bank;
            privateKey = File.ReadAllText(keyFile);
            listener.Prefixes.Add(address);
        }

        public static void Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8642/";
            string here = AppDomain.CurrentDomain.BaseDirectory;
            var server = new Server(new Bank(Path.Combine(here, "bank.json")), address, Path.Combine(here, "bank-key.xml"));
            server.Start();
            Console.WriteLine("the bank listens on " + address + " (Ctrl+C ends it)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        public void Stop() => listener.Close();

        void Serve(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            byte[] answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Handle(body)));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        public Answer Handle(string body)
        {
            var answer = new Answer();
            string function = "?";
            try
            {
                var request = Open(body);
                function = request.Function;
                if (request.Sign != crypto.getMD5(request.DeviceID + "<>" + request.DataBody + "A" + request.Token + request.URS))
                    throw new BankError("درخواست نامعتبر است", "BAD_SIGN");
                lock (Bank)
                {
                    answer.DataBody = Bank.Call(function, request.Token, request.DataBody);
                    if (function == "Login")
                        answer.SystemError = Bank.VersionNote(request.Version);
                }
            }
            catch (Exception e)
            {
                answer.Error = true;
                answer.ResponseCode = 1;
                answer.DataBody = ErrorBody;
                answer.UserError = e is BankError ? e.Message : "خطا در انجام عملیات";
                answer.SystemError = e is BankError bankError ? bankError.SystemError : "SERVER_" + e.GetType().Name;
            }
            Bank.Out.WriteLine(function + ": " + (answer.Error ? answer.SystemError + " " + answer.UserError : "ok"));
            crypto.EncrypObject(answer, "RESPONSE_KEY_PLACEHOLDER");
            return answer;
        }

        /// <summary>RSA opens the one-time key; the fields open with it, then with the app's key.</summary>
        Envelope Open(string body)
        {
            var request = JsonConvert.DeserializeObject<Envelope>(body);
            string key;
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(privateKey);
                key = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(request.OTK), true));
            }
            request.OTK = null;
            crypto.DecryptObject(request, key);
            crypto.DecryptObject(request, "ENCRYPTION_KEY_PLACEHOLDER");
            return request;
        }
    }
}
