/*
 * Starts a GameServer on a free loopback port with its own temporary folder for each test, then
 * posts form-encoded messages to its api.php endpoint the way the game does and reads the JSON
 * replies. Every test first gets an account from get_user_account; that reply's new_user and
 * new_password then identify the later posts. The tests cover issuing accounts and checking
 * passwords, saves surviving a server restart, receipts paying only once they are in PaidReceipts,
 * and store buys priced against the items in the posted save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Server;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The stand-in game server's rules that the game's jobs rest on, over HTTP as the game posts them.
    /// </summary>
    [Collection("Game")]
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Static, so a single client serves every test in the class.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid().ToString("N"));
        private readonly int _port;

        public ServerTests()
        {
            // Binding port 0 lets the operating system pick a free port. The probe is stopped so
            // that GameServer can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // xUnit builds a new instance for each test, so each test gets its own server and
            // folder.
            GameServer.Start(_port, _folder);
        }

        public void Dispose()
        {
            GameServer.Stop();
            // A recursive delete removes the user files the server wrote.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// fields alternate name, value, name, value, so the count must be even.
        /// </summary>
        private JsonNode Post(string message, JsonNode account, params string[] fields)
        {
            string url = "http://127.0.0.1:" + _port + "/api.php?message=" + message;
            var form = new Dictionary<string, string> { { "client_time", "0" } };
            if (account != null)
            {
                // The user ID goes in the query string and the password in the form body.
                url += "&user_id=" + account["new_user"];
                form["password"] = (string)account["new_password"];
            }
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            // Blocks on .Result so the tests stay synchronous.
            var response = _http.PostAsync(url, new FormUrlEncodedContent(form)).Result;
            return JsonNode.Parse(response.Content.ReadAsStringAsync().Result);
        }

        private static string Save(string json)
        {
            // The save field is the Base64 of the UTF-8 JSON text.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }

        private static double Number(JsonNode reply, int itemID)
        {
            // Returns the number of the first entry with that ID, or 0 if the reply has no such
            // item.
            foreach (var item in reply["user_items"].AsArray())
            {
                if ((int)item["id"] == itemID)
                {
                    return (double)item["number"];
                }
            }
            return 0;
        }

        [Fact]
        public void AccountIsIssuedOnceAndItsPasswordIsChecked()
        {
            var account = Post("get_user_account", null);
            // Posting without an account issues a new one, flagged as a new install.
            Assert.Equal(1, (int)account["new_install"]);
            Assert.Equal((string)account["new_user"], (string)account["user_data"]["user_id"]);

            var again = Post("get_user_account", account);
            // Posting again with the issued credentials gives no new_user and the same user_id.
            Assert.Null(again["new_user"]);
            Assert.Equal((string)account["new_user"], (string)again["user_data"]["user_id"]);

            account["new_password"] = "wrong";
            // init with the wrong password fails.
            Assert.False((bool)Post("init", account)["result"]);
        }

        [Fact]
        public void SavedStateComesBackOnInitAfterRestart()
        {
            var account = Post("get_user_account", null);
            // Keys written twice in one save (SaveManager) are both kept.
            Post("save_state", account, "save", Save(@"{""items"":{""1"":1234},""generators"":{""2"":{""time"":5,""level"":3}},
                ""user_tutorial_data"":{""intro"":1},""user_tutorial_data"":{""forge"":1}}"));

            // Restarting on the same port and folder shows that the save was kept on disk, not in
            // memory.
            GameServer.Stop();
            GameServer.Start(_port, _folder);
            var init = Post("init", account);

            Assert.True((bool)init["result"]);
            Assert.Equal("init", (string)init["request"]["message"]);
            Assert.Equal(1234, Number(init, 1));
            // Index 1, the second entry, is the generator with ID 2.
            var hut = init["user_generators"].AsArray()[1];
            Assert.Equal(2, (int)hut["id"]);
            Assert.Equal(3, (int)hut["level"]);
            Assert.NotNull(init["user_tutorial_data"]["intro"]);
            Assert.NotNull(init["user_tutorial_data"]["forge"]);
        }

        [Fact]
        public void ReceiptIsRefusedUnlessMarkedPaidAndPaysOnce()
        {
            var account = Post("get_user_account", null);
            string order = "GPA." + Guid.NewGuid().ToString("N");
            string receipt = @"{""orderId"":""" + order + @""",""productId"":""com.example.islandgame.gems100""}";

            // The receipt is refused while its order is unpaid.
            Assert.False((bool)Post("verify_purchase", account, "platform", "Droid", "receipt", receipt, "signature", "sig")["result"]);

            PaidReceipts.Add(order);
            var paid = Post("verify_purchase", account, "platform", "Droid", "receipt", receipt, "signature", "sig");
            Assert.True((bool)paid["result"]);
            // The new account's 20 gems plus the 100 from the pack come to 120.
            Assert.Equal(120, Number(paid, 2));

            // The same order posted again is refused, so it pays once.
            Assert.False((bool)Post("verify_purchase", account, "platform", "Droid", "receipt", receipt, "signature", "sig")["result"]);
        }

        [Fact]
        public void StoreItemIsRefusedWhenTheSavedItemsCannotPay()
        {
            var account = Post("get_user_account", null);

            // The price is checked against the items in the posted save: 5 of item 2 is not
            // enough.
            var refused = Post("buy_store_item", account, "item_id", "2", "save", Save(@"{""items"":{""2"":5}}"));
            Assert.False((bool)refused["result"]);
            Assert.False(string.IsNullOrEmpty((string)refused["result_message"]));

            var bought = Post("buy_store_item", account, "item_id", "2", "save", Save(@"{""items"":{""2"":25}}"));
            Assert.True((bool)bought["result"]);
            // With 25 of item 2: 25 - 20 = 5 are left, and one item 101 is granted.
            Assert.Equal(5, Number(bought, 2));
            Assert.Equal(1, Number(bought, 101));
        }
    }
}
