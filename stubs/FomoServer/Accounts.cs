// Stand-in for the central account API (/users/*) and the payment server (/payments/*, /qr/{wallet}):
// users, session credentials and payments kept in memory; nothing but Server.MarkPaid marks a payment paid.
using Central_API.DTO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using QRCoder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using telrizo.FOMO.Core.DTO;

namespace FomoServer
{
    /// <summary>A user account of the stand-in.</summary>
    public class Account
    {
        public long ID { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        /// <summary>MD5 hex of the password, as the app sends it; null for accounts made by Google sign-in.</summary>
        public string PasswordMd5 { get; set; }
        public string DeviceId { get; set; }
        public string PushId { get; set; }
        public string Notes { get; set; }
        public string RefCode { get; set; }

        internal UserData ToUserData() => new UserData { ID = ID, Username = Username, Email = Email };
    }

    /// <summary>Price and codes of the payment gate (data/payment.json).</summary>
    class PaymentSettings
    {
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string PromoCode { get; set; }
        public int PromoDiscountPercent { get; set; }
        public int ReferralDiscountPercent { get; set; }
    }

    internal class Accounts
    {
        internal const string NotActivated = "User has not been activated for the product";
        const string Base58 = "123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz";

        readonly Server server;
        readonly object gate = new object();
        readonly List<Account> users = new List<Account>();
        /// <summary>credential → (user id, device id)</summary>
        readonly Dictionary<string, (long User, string Device)> sessions = new Dictionary<string, (long, string)>();
        readonly List<CryptoPaymentStatusData> payments = new List<CryptoPaymentStatusData>();

        public Accounts(Server server) { this.server = server; }

        public static string MD5Hex(string s) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

        /// <summary>Accounts listed in data/users.txt, one "username e-mail password" a line.</summary>
        public void Seed()
        {
            if (!File.Exists(server.File("users.txt"))) return;
            foreach (var line in File.ReadAllLines(server.File("users.txt")))
            {
                var p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 3 && !line.TrimStart().StartsWith("#"))
                    Register(p[0], p[1], MD5Hex(p[2]));
            }
        }

        public Account Find(string nameOrEmail)
        {
            if (string.IsNullOrWhiteSpace(nameOrEmail)) return null;
            nameOrEmail = nameOrEmail.Trim();
            lock (gate)
                return users.FirstOrDefault(u => string.Equals(u.Username, nameOrEmail, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(u.Email, nameOrEmail, StringComparison.OrdinalIgnoreCase));
        }

        Account Find(long id) { lock (gate) return users.FirstOrDefault(u => u.ID == id); }

        Account Register(string username, string email, string passwordMd5)
        {
            lock (gate)
            {
                // The id follows from the e-mail (or name), so it is the same after a restart.
                var key = (email ?? username).Trim().ToLowerInvariant();
                var id = 1000 + (BitConverter.ToInt64(MD5.HashData(Encoding.UTF8.GetBytes(key)), 0) & 0x7FFFFFFFFFFF);
                var a = new Account { ID = id, Username = username.Trim(), Email = email?.Trim(), PasswordMd5 = passwordMd5 };
                users.Add(a);
                return a;
            }
        }

        static bool IsPaid(CryptoPaymentStatusData p) =>
            p.IsConfirmed || p.GetPaymentStates() == ProductPaymentStates.Paid || p.GetPaymentStates() == ProductPaymentStates.Confirmed;

        bool IsActivated(long userId, string product)
        {
            int pid = ProductsInfo.intIDFromName(product);
            lock (gate) return payments.Any(p => p.UserID == userId && (pid == 0 || p.ProductID == pid) && IsPaid(p));
        }

        string Credential(Account a, string deviceId)
        {
            lock (gate)
            {
                var old = sessions.FirstOrDefault(s => s.Value.User == a.ID && s.Value.Device == (deviceId ?? ""));
                if (old.Key != null) return old.Key;
                var cred = Guid.NewGuid().ToString("N");
                sessions[cred] = (a.ID, deviceId ?? "");
                return cred;
            }
        }

        /// <summary>The answer both login routes give once the user is known and the password right.</summary>
        UserAccessResultData Access(Account a, string product, string deviceId, string pushId)
        {
            lock (gate)
            {
                if (!string.IsNullOrEmpty(deviceId)) a.DeviceId = deviceId;
                if (!string.IsNullOrEmpty(pushId)) a.PushId = pushId;
            }
            if (!ProductsInfo.IsValidProductName(product))
                return UserAccessResultData.New(LoginResult.Unknown, "Unknown product " + product);
            if (!IsActivated(a.ID, product))
                return new UserAccessResultData(null, a.ToUserData(), LoginResult.AddSubscription_Fail, NotActivated);
            return new UserAccessResultData(Credential(a, deviceId), a.ToUserData(), LoginResult.Succeed, "OK");
        }

        public UserAccessResultData Login(LoginRequestData r)
        {
            var a = Find(r?.Username);
            if (a == null) return UserAccessResultData.New(LoginResult.UsernameError, "Account does not exist");
            if (a.PasswordMd5 == null || !string.Equals(a.PasswordMd5, r.Password, StringComparison.OrdinalIgnoreCase))
                return UserAccessResultData.New(LoginResult.PasswordError, "Wrong password");
            return Access(a, r.ForProduct, r.DeviceId, r.PushId);
        }

        public UserAccessResultData LoginOrRegister(RegisterRequestData r)
        {
            var email = r?.Email?.Trim();
            if (string.IsNullOrEmpty(email) || email.IndexOf('@') < 1 || email.Contains(' '))
                return UserAccessResultData.New(LoginResult.CreateUserFailed, "A valid e-mail is needed");
            var a = Find(email);
            if (a == null)
            {
                var name = string.IsNullOrWhiteSpace(r.Username) ? email : r.Username;
                if (Find(name) != null) return UserAccessResultData.New(LoginResult.CreateUserFailed, "User name is taken");
                a = Register(name, email, string.IsNullOrEmpty(r.Password) ? null : r.Password.ToLowerInvariant());
            }
            else if (!string.IsNullOrEmpty(r.Password) && !string.Equals(a.PasswordMd5, r.Password, StringComparison.OrdinalIgnoreCase))
                return UserAccessResultData.New(LoginResult.EmailAlreadyExist, "E-mail already registered");
            return Access(a, r.ForProduct, r.DeviceId, r.PushId);
        }

        public bool Complete(UserCompletionData d)
        {
            var a = Find(d?.Username) ?? Find(d?.Email);
            if (a == null) return false;
            lock (gate)
            {
                if (!string.IsNullOrEmpty(d.DeviceId)) a.DeviceId = d.DeviceId;
                if (!string.IsNullOrEmpty(d.PushId)) a.PushId = d.PushId;
                if (!string.IsNullOrEmpty(d.Notes)) a.Notes = d.Notes;
            }
            return true;
        }

        public bool CheckCredential(string cred) { lock (gate) return cred != null && sessions.ContainsKey(cred); }

        public bool ForgetCredential(string cred) { lock (gate) return cred != null && sessions.Remove(cred); }

        /// <summary>The user id a session credential belongs to, or null.</summary>
        public long? UserOf(string cred) { lock (gate) return cred != null && sessions.TryGetValue(cred, out var s) ? s.User : (long?)null; }

        // ---- payments ----

        CryptoPaymentStatusData Payment(long userId, int productId)
        {
            lock (gate)
            {
                var p = payments.FirstOrDefault(x => x.UserID == userId && x.ProductID == productId);
                if (p != null) return p;
                var set = server.Load<PaymentSettings>("payment.json");
                var w = new StringBuilder("T");
                for (int i = 0; i < 33; i++) w.Append(Base58[RandomNumberGenerator.GetInt32(Base58.Length)]);
                p = new CryptoPaymentStatusData
                {
                    ID = payments.Count + 1, UserID = userId, ProductID = productId, CreationTime = DateTime.UtcNow,
                    Amount = set.Amount, OrgAmount = set.Amount, Currency = set.Currency, Wallet = w.ToString(),
                    PaymentStateI = (int)ProductPaymentStates.Created,
                };
                payments.Add(p);
                return p;
            }
        }

        public bool MarkPaid(string nameOrEmail, string product)
        {
            var a = Find(nameOrEmail);
            if (a == null) return false;
            var ids = product == null ? ProductsInfo.NameLookUp.Keys.ToArray() : new[] { ProductsInfo.intIDFromName(product) };
            foreach (var pid in ids.Where(i => i != 0))
            {
                var p = Payment(a.ID, pid);
                lock (gate) { p.PaymentStateI = (int)ProductPaymentStates.Paid; p.PayTime = DateTime.UtcNow; }
            }
            return ids.Any(i => i != 0);
        }

        string OwnRefCode(Account a)
        {
            lock (gate)
            {
                if (a.RefCode != null) return a.RefCode;
                var stem = new string(a.Username.Where(char.IsLetterOrDigit).Take(4).ToArray()).ToUpperInvariant();
                string code;
                do code = stem + RandomNumberGenerator.GetInt32(1000, 10000);
                while (users.Any(u => u.RefCode == code));
                return a.RefCode = code;
            }
        }

        /// <summary>Applies the promo code or another user's referral code to an unpaid payment; null when refused.</summary>
        CryptoPaymentStatusData ApplyCode(long paymentId, string code)
        {
            var set = server.Load<PaymentSettings>("payment.json");
            code = code?.Trim() ?? "";
            lock (gate)
            {
                var p = payments.FirstOrDefault(x => x.ID == paymentId);
                if (p == null || IsPaid(p) || code == "") return null;
                int off;
                if (string.Equals(code, set.PromoCode, StringComparison.OrdinalIgnoreCase)) off = set.PromoDiscountPercent;
                else
                {
                    var owner = users.FirstOrDefault(u => string.Equals(u.RefCode, code, StringComparison.OrdinalIgnoreCase));
                    if (owner == null || owner.ID == p.UserID) return null;
                    off = set.ReferralDiscountPercent;
                }
                p.AppliedCode = code.ToUpperInvariant();
                p.Amount = Math.Round(p.OrgAmount * (100 - off) / 100m, 2);
                return p;
            }
        }

        public void Map(WebApplication app)
        {
            app.MapPost("/users/login", async c => await Server.Json(Login(await Server.Body<LoginRequestData>(c))).ExecuteAsync(c));
            // Master-key login is never allowed.
            app.MapPost("/users/login_master_key", () => Server.Json(UserAccessResultData.New(LoginResult.InvalidCredentialType, "Refused"), 403));
            app.MapPost("/users/login_or_register_with_email", async c =>
                await Server.Json(LoginOrRegister(await Server.Body<RegisterRequestData>(c))).ExecuteAsync(c));
            app.MapPost("/users/complete", async c =>
                await Server.Json(true, Complete(await Server.Body<UserCompletionData>(c)) ? 200 : 404).ExecuteAsync(c));
            app.MapGet("/users/check_session_cred", (HttpContext c) => Server.Json(CheckCredential(Server.Q(c, "session_cred"))));
            app.MapGet("/users/get_session_cred", (HttpContext c) =>
            {
                var a = Find(Server.QLong(c, "user_id"));
                // Only a paid user gets a session credential.
                if (a == null || !IsActivated(a.ID, null)) return Server.Json("", 403);
                return Server.Json(Credential(a, Server.Q(c, "device_id")));
            });

            app.MapGet("/payments/current_status", (HttpContext c) =>
            {
                var a = Find(Server.QLong(c, "user_id"));
                int pid = ProductsInfo.intIDFromName(Server.Q(c, "product"));
                return a == null || pid == 0 ? Results.NotFound() : Server.Json(Payment(a.ID, pid));
            });
            app.MapGet("/payments/current_promo", (HttpContext c) => ProductsInfo.IsValidProductName(Server.Q(c, "product"))
                ? Server.Json(server.Load<PaymentSettings>("payment.json").PromoCode) : Results.NotFound());
            app.MapGet("/payments/get_self_ref_code", (HttpContext c) =>
            {
                var a = Find(Server.QLong(c, "user_id"));
                return a == null ? Results.NotFound() : Server.Json(OwnRefCode(a));
            });
            app.MapGet("/payments/apply_ref_code", (HttpContext c) =>
            {
                var p = ApplyCode(Server.QLong(c, "payment_id"), Server.Q(c, "ref_code"));
                return p == null ? Results.BadRequest() : Server.Json(p);
            });
            app.MapGet("/qr/{wallet}", (string wallet) =>
            {
                lock (gate)
                    if (!payments.Any(p => p.Wallet == wallet)) return Results.NotFound();
                var qr = new QRCodeGenerator().CreateQrCode(wallet, QRCodeGenerator.ECCLevel.M);
                return Results.Bytes(new PngByteQRCode(qr).GetGraphic(8), "image/png");
            });
        }
    }
}
