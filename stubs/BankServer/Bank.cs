// Stand-in for the bank's web service: the bank itself, held in memory and seeded from
// bank.json. Balances move, statements and history grow; sign codes go out by SMS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LormeTor.App_Code;
using LormeTor.Droid;
using LormeTor.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BankServer
{
    public class BankError : Exception
    {
        public BankError(string userError, string systemError) : base(userError) => SystemError = systemError;

        public string SystemError { get; }
    }

    public class Customer
    {
        public long UserCode, CustomerCode;
        public string Name, Password, Mobile, PinNoKarmozd;
        public bool NoCard, NoShaba, NoGhabz;
        public List<FavModel> Favourites = new List<FavModel>();
    }

    public class Account
    {
        public long HesabID, CustomerCode, Balance, Blocked, Card, CardExp, MaxHavaleh;
        public int Type;
        public string TypeName, Opened;
        public List<JObject> Statement = new List<JObject>();
    }

    public class Loan
    {
        public long VamID, CustomerCode, Total, Remaining, Ghest, DelayedPrice;
        public int GhestNo, DelayedDays;
        public string TypeName, RequestDate, PaidDate;
    }

    public class Seed
    {
        public string Version, DownloadAddress, SenderNumber;
        public int SessionMinutes;
        public List<Customer> Customers;
        public List<Account> Accounts;
        public List<Loan> Loans;
        public List<JObject> OtherCards, OtherShaba;
    }

    /// <summary>An operation waiting for its sign code, and after signing the transfer it made.</summary>
    class Operation
    {
        public string Type, TypeName, To, Description, SignText, Code, Date, Time;
        public Customer Customer;
        public Account From, ToAccount;
        public Loan ToLoan;
        public long Price, Karmozd, SignID, HavalehID, SanadID;
        public bool OK;
    }

    public class Bank
    {
        static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>
        {
            ["HAVALEH_LOCAL"] = "حواله داخلی", ["HAVALEH_CARD"] = "کارت به کارت", ["HAVALEH_SHABA"] = "حواله شبا",
            ["HAVALEH_VAM"] = "پرداخت قسط", ["GHABZ"] = "پرداخت قبض", ["OTP_PASS_2"] = "رمز یکبار مصرف",
        };

        readonly Seed seed;
        readonly Cryptography crypto = new Cryptography();
        readonly Random random = new Random();
        readonly Dictionary<string, (Customer Customer, DateTime Seen)> sessions = new Dictionary<string, (Customer, DateTime)>();
        readonly Dictionary<long, Operation> pending = new Dictionary<long, Operation>();
        readonly List<Operation> done = new List<Operation>();
        long lastId = 1000;

        public TextWriter Out { get; set; } = Console.Out;
        public List<(string Mobile, string Text)> Outbox { get; } = new List<(string, string)>();
        /// <summary>The app version that the bank asks clients to have at least.</summary>
        public string Version { get => seed.Version; set => seed.Version = value; }
        public string SenderNumber => seed.SenderNumber;

        public Bank(string seedFile)
        {
            seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedFile));
            foreach (var account in seed.Accounts)
                AddRow(account, 0, account.Balance, "موجودی اولیه", "افتتاح حساب");
        }

        public void ExpireSessions() => sessions.Clear();

        public static string PersianDate(DateTime when)
        {
            var calendar = new PersianCalendar();
            return $"{calendar.GetYear(when):0000}/{calendar.GetMonth(when):00}/{calendar.GetDayOfMonth(when):00}";
        }

        /// <summary>Carries out one function for the caller behind the token; answers the DataBody.</summary>
        public string Call(string function, string token, string body)
        {
            var data = JObject.Parse(string.IsNullOrEmpty(body) ? "{}" : body);
            if (function == "Login")
                return Login(data);
            if (!sessions.TryGetValue(token ?? "", out var session) || DateTime.Now - session.Seen > TimeSpan.FromMinutes(seed.SessionMinutes))
                throw new BankError("زمان نشست شما به پایان رسیده است، دوباره وارد شوید", "LOGIN_EXPIRED");
            sessions[token] = (session.Customer, DateTime.Now);
            var c = session.Customer;
            switch (function)
            {
                case "HesabListRequest": return Json(Accounts(c).Select(a => ToHesab(a, c)));
                case "CardListRequest": return Json(Accounts(c).Where(a => a.Card > 0).Select(a => ToHesab(a, c)));
                case "VamListRequest": return Json(seed.Loans.Where(l => l.CustomerCode == c.CustomerCode).Select(l => ToVam(l, c)));
                case "GardeshListRequest": return Json(Enumerable.Reverse(Source(c, data).Statement));
                case "GetTransHistory": return Json(done.Where(o => o.Customer == c).Reverse().Select(ToHistory));
                case "GetHesabName": return Json(new { Name = OwnerOf(AccountById((long)data["HesabIDDest"])).Name });
                case "GetVamName": return Json(new { Name = OwnerOf(LoanById((long)data["VamID"])).Name });
                case "GetCardName": return CardName((string)data["CardNumber"]);
                case "HavalehCheck": return Json(new { Karmozd = Check(c, data, (string)data["HType"]).Karmozd });
                case "LocalHavalehRequest": return Ask(Check(c, data, "HAVALEH_LOCAL"));
                case "CardHavalehRequest": return Ask(Check(c, data, "HAVALEH_CARD"));
                case "ShabaHavalehRequest": return Ask(Check(c, data, "HAVALEH_SHABA"));
                case "VamHavalehRequest": return Ask(Check(c, data, "HAVALEH_VAM"));
                case "GhabzPaymentRequest": return Ask(Check(c, data, "GHABZ"));
                case "RequestOTPPass2": return Ask(OtpRequest(c, data));
                case "GetSignInfo": var op = Pending(c, data); return Json(new { Description = op.SignText, SignType = op.Type });
                case "SetSign": return SetSign(c, data);
                case "GetTransferInfo": return Json(ToTransferInfo(Done(c, (long)data["HavalehID"])));
                case "DisableCard": return DisableCard(c, data);
                case "FavListRequest": return Json(c.Favourites.Where(f => f.Type == (string)data["Type"]));
                case "RequestAddFavHesab": return AddFavourite(c, data);
                case "RequestDeleteFavHesab": return DeleteFavourite(c, data);
                default: throw new BankError("درخواست نامعتبر است", "UNKNOWN_FUNCTION");
            }
        }

        static string Json(object value) => JsonConvert.SerializeObject(value);

        string Login(JObject data)
        {
            long.TryParse((string)data["UserName"], out long user);
            var c = seed.Customers.FirstOrDefault(x => x.UserCode == user);
            if (c == null || (string)data["PassWord"] != crypto.getMD5(crypto.getMD5(c.Password).ToLower() + c.UserCode))
                throw new BankError("نام کاربری یا کلمه عبور اشتباه است", "WRONG_USER_OR_PASSWORD");
            string uid = Guid.NewGuid().ToString("N");
            sessions[(string)data["UR"] + uid] = (c, DateTime.Now);
            return Json(new
            {
                c.UserCode, c.CustomerCode, UID = uid,
                NO_CARD = c.NoCard ? "TRUE" : "FALSE", NO_GHABZ = c.NoGhabz ? "TRUE" : "FALSE", NO_SHABA = c.NoShaba ? "TRUE" : "FALSE",
                PIN_NO_KARMOZD = c.PinNoKarmozd ?? "",
            });
        }

        /// <summary>The system note of a Login answer: asks for a newer app when the client is older.</summary>
        public string VersionNote(string version) =>
            System.Version.TryParse(version, out var have) && have < System.Version.Parse(seed.Version) ? "_NEWVER##" + seed.DownloadAddress : null;

        IEnumerable<Account> Accounts(Customer c) => seed.Accounts.Where(a => a.CustomerCode == c.CustomerCode);

        Customer OwnerOf(Account a) => seed.Customers.First(c => c.CustomerCode == a.CustomerCode);

        Customer OwnerOf(Loan l) => seed.Customers.First(c => c.CustomerCode == l.CustomerCode);

        Account AccountById(long id) => seed.Accounts.FirstOrDefault(a => a.HesabID == id) ?? throw new BankError("حساب مقصد یافت نشد", "NO_ACCOUNT");

        Loan LoanById(long id) => seed.Loans.FirstOrDefault(l => l.VamID == id) ?? throw new BankError("وام مقصد یافت نشد", "NO_LOAN");

        Account Source(Customer c, JObject data) =>
            Accounts(c).FirstOrDefault(a => a.HesabID == (long)data["HesabID"] && a.Type == (int)data["HesabType"]) ?? throw new BankError("حساب مبدا معتبر نیست", "NO_SOURCE");

        static Hesab ToHesab(Account a, Customer c) => new Hesab
        {
            HesabID = a.HesabID, HesabType = a.Type, Name = c.Name, TypeName = a.TypeName, Mojoodi = a.Balance, Masdoodi = a.Blocked,
            OpeningDate = a.Opened, CardNumber = a.Card, ExpDate = a.CardExp, MaxHavaleh = a.MaxHavaleh,
        };

        static object ToVam(Loan l, Customer c) => new JObject
        {
            ["TypeName"] = l.TypeName, ["fldVamID"] = l.VamID, ["fldName"] = c.Name, ["fldSanadPardakhtDate"] = l.PaidDate,
            ["fldRemaint"] = l.Remaining, ["fldVamTotalPrice"] = l.Total, ["fldDelayedPrice"] = l.DelayedPrice,
            ["fldDelayedDays"] = l.DelayedDays, ["fldRequestDate"] = l.RequestDate, ["fldGhestPrice"] = l.Ghest, ["fldGhestNo"] = l.GhestNo,
        };

        static TransHistory ToHistory(Operation o) => new TransHistory
        {
            ID = o.HavalehID, Price = o.Price, Type = o.Type, IsOK = o.OK, TypeName = o.TypeName, SanadID = o.SanadID,
            SignID = o.SignID, Status = o.OK ? "موفق" : "ناموفق", SaveDate = o.Date, SaveTime = o.Time,
        };

        static TransferInfoResponse ToTransferInfo(Operation o) => new TransferInfoResponse
        {
            HavalehID = o.HavalehID, Price = o.Price, Karmozd = o.Karmozd, KarmozdSet = o.Type == "HAVALEH_CARD" || o.Type == "HAVALEH_SHABA",
            SanadID = o.SanadID, FromHesab = o.From.HesabID.ToString(), ToHesab = o.To, OK = o.OK, Date = o.Date, Time = o.Time, Description = o.Description,
        };

        void AddRow(Account a, long bed, long bes, string description, string operation)
        {
            var now = DateTime.Now;
            a.Statement.Add(new JObject
            {
                ["fldID"] = ++lastId, ["fldBed"] = bed, ["fldBes"] = bes, ["fldDate"] = PersianDate(now), ["fldTime"] = now.ToString("HH:mm:ss"),
                ["fldDescription"] = description, ["mojoodi"] = a.Balance, ["fldOperationTypeName"] = operation,
            });
        }

        /// <summary>A card's or a SHABA number's owner: this bank's customers, then other banks'.</summary>
        string CardName(string number)
        {
            if (number?.StartsWith("IR") == true)
            {
                var owner = seed.OtherShaba.FirstOrDefault(s => (string)s["Shaba"] == number) ?? throw new BankError("شماره شبا یافت نشد", "NO_SHABA");
                return Json(new { FirstName = (string)owner["FirstName"], LastName = (string)owner["LastName"], BankName = (string)owner["BankName"] });
            }
            return Json(new { CardName = CardOwner(number) });
        }

        string CardOwner(string card)
        {
            var account = seed.Accounts.FirstOrDefault(a => a.Card > 0 && a.Card.ToString() == card);
            if (account != null)
                return OwnerOf(account).Name;
            return (string)seed.OtherCards.FirstOrDefault(o => (string)o["Card"] == card)?["Name"] ?? throw new BankError("شماره کارت یافت نشد", "NO_CARD");
        }

        /// <summary>The rules of one transfer or payment, as HavalehCheck and the requests apply them.</summary>
        Operation Check(Customer c, JObject data, string type)
        {
            if (type == "GHABZ" && c.NoGhabz || type == "HAVALEH_CARD" && c.NoCard || type == "HAVALEH_SHABA" && c.NoShaba)
                throw new BankError("این امکان در دسترس نمی باشد", "NOT_ALLOWED");
            var op = new Operation { Type = type, TypeName = TypeNames[type], Customer = c, From = Source(c, data), Price = (long)data["Price"], Description = (string)data["Description"] ?? "" };
            string rule = General.HavalehLocalCheck(type, op.Price, Available(op.From));
            if (rule != "OK")
                throw new BankError(rule, "RULE");
            switch (type)
            {
                case "HAVALEH_LOCAL":
                    op.ToAccount = AccountById((long)data["HesabDest"]);
                    if (op.ToAccount == op.From)
                        throw new BankError("حساب مبدا و مقصد یکسان است", "SAME_ACCOUNT");
                    op.To = op.ToAccount.HesabID + " - " + OwnerOf(op.ToAccount).Name;
                    break;
                case "HAVALEH_CARD":
                    string card = (string)data["CardNumber"];
                    op.ToAccount = seed.Accounts.FirstOrDefault(a => a.Card > 0 && a.Card.ToString() == card);
                    op.To = card + " - " + CardOwner(card);
                    op.Karmozd = !string.IsNullOrEmpty(c.PinNoKarmozd) && card.StartsWith(c.PinNoKarmozd) ? 0 : General.getKarmozd(op.Price);
                    break;
                case "HAVALEH_SHABA":
                    string shaba = (string)data["SHABA"];
                    if (!General.checkShaba(shaba))
                        throw new BankError("شماره شبا معتبر نیست", "BAD_SHABA");
                    var owner = JObject.Parse(CardName(shaba));
                    op.To = shaba + " - " + owner["FirstName"] + " " + owner["LastName"];
                    op.Karmozd = General.getKarmozd(op.Price);
                    break;
                case "HAVALEH_VAM":
                    op.ToLoan = LoanById((long)data["VamIDDest"]);
                    if (op.Price > op.ToLoan.Remaining)
                        throw new BankError("مبلغ بیشتر از مانده وام است", "OVER_LOAN");
                    op.To = op.ToLoan.VamID + " - " + OwnerOf(op.ToLoan).Name;
                    break;
                case "GHABZ":
                    var bill = new Ghabz((string)data["Shenase"], (string)data["PayShenase"]);
                    if (!bill.IsOK)
                        throw new BankError(bill.ErrorMesssage, "BAD_BILL");
                    if (bill.Price != op.Price)
                        throw new BankError("مبلغ قبض صحیح نیست", "BAD_BILL");
                    op.To = "قبض " + bill.KindName + " " + bill.Shenase;
                    break;
            }
            if (op.Price + op.Karmozd > Available(op.From).Mojoodi)
                throw new BankError("موجودی جهت انجام حواله کافی نیست", "RULE");
            return op;
        }

        static Hesab Available(Account a) => new Hesab { Mojoodi = a.Balance - a.Blocked, MaxHavaleh = a.MaxHavaleh };

        Operation OtpRequest(Customer c, JObject data)
        {
            var from = Source(c, data);
            if (from.Card.ToString() != (string)data["CardPan"])
                throw new BankError("کارت به این حساب متصل نیست", "NO_CARD");
            return new Operation { Type = "OTP_PASS_2", TypeName = TypeNames["OTP_PASS_2"], Customer = c, From = from, To = from.Card.ToString() };
        }

        /// <summary>Keeps the operation pending and sends its sign code by SMS.</summary>
        string Ask(Operation op)
        {
            op.SignID = ++lastId;
            op.Code = random.Next(10000, 100000).ToString();
            op.SignText = op.Type == "OTP_PASS_2"
                ? "درخواست رمز یکبار مصرف کارت " + op.To
                : op.TypeName + " مبلغ " + op.Price.ToString("N0") + " ريال از حساب " + op.From.HesabID + " به " + op.To ;
            pending[op.SignID] = op;
            Outbox.Add((op.Customer.Mobile, "کد امضای " + op.TypeName + ": " + op.Code));
            Out.WriteLine($"SMS to {op.Customer.Mobile} from {seed.SenderNumber}: {Outbox.Last().Text}");
            return Json(new { op.SignID });
        }

        Operation Pending(Customer c, JObject data) =>
            pending.TryGetValue((long)data["SignID"], out var op) && op.Customer == c ? op : throw new BankError("درخواست امضا یافت نشد", "NO_SIGN");

        Operation Done(Customer c, long havalehId) =>
            done.FirstOrDefault(o => o.HavalehID == havalehId && o.Customer == c) ?? throw new BankError("حواله یافت نشد", "NO_HAVALEH");

        string SetSign(Customer c, JObject data)
        {
            var op = Pending(c, data);
            if ((string)data["Code"] != op.Code)
                throw new BankError("کد امضا صحیح نیست", "BAD_SIGN_CODE");
            pending.Remove(op.SignID);
            if (op.Type == "OTP_PASS_2")
                return Json(new { OTP = crypto.Encrypt(random.Next(100000, 1000000).ToString(), "OTP_PIN_KEY_PLACEHOLDER"), TOUT = "120" });
            Carry(op);
            return Json(new { op.HavalehID, op.Type });
        }

        /// <summary>Moves the money; a balance that no longer covers it leaves a failed transfer.</summary>
        void Carry(Operation op)
        {
            var now = DateTime.Now;
            op.HavalehID = ++lastId;
            op.Date = PersianDate(now);
            op.Time = now.ToString("HH:mm:ss");
            op.OK = op.Price + op.Karmozd <= Available(op.From).Mojoodi;
            done.Add(op);
            if (!op.OK)
                return;
            op.SanadID = random.Next(100000, 1000000);
            op.From.Balance -= op.Price;
            AddRow(op.From, op.Price, 0, op.TypeName + " به " + op.To, op.TypeName);
            if (op.Karmozd > 0)
            {
                op.From.Balance -= op.Karmozd;
                AddRow(op.From, op.Karmozd, 0, "کارمزد " + op.TypeName, "کارمزد");
            }
            if (op.ToAccount != null)
            {
                op.ToAccount.Balance += op.Price;
                AddRow(op.ToAccount, 0, op.Price, op.TypeName + " از " + op.From.HesabID, op.TypeName);
            }
            if (op.ToLoan != null)
                op.ToLoan.Remaining -= op.Price;
        }

        string DisableCard(Customer c, JObject data)
        {
            var account = Accounts(c).FirstOrDefault(a => a.Card > 0 && a.Card.ToString() == (string)data["CardNumber"]) ?? throw new BankError("کارت یافت نشد", "NO_CARD");
            account.Card = 0;
            Out.WriteLine($"card of account {account.HesabID} disabled, reason {data["Type"]}");
            return "OK";
        }

        string AddFavourite(Customer c, JObject data)
        {
            var favourite = data.ToObject<FavModel>();
            favourite.Title = favourite.Name + " - " + favourite.HesabID;
            c.Favourites.RemoveAll(f => f.Type == favourite.Type && f.HesabID == favourite.HesabID);
            c.Favourites.Add(favourite);
            return "OK";
        }

        string DeleteFavourite(Customer c, JObject data)
        {
            var favourite = data.ToObject<FavModel>();
            if (c.Favourites.RemoveAll(f => f.Type == favourite.Type && f.HesabID == favourite.HesabID) == 0)
                throw new BankError("حساب برگزیده یافت نشد", "NO_FAVOURITE");
            return "OK";
        }
    }
}
