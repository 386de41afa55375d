// Stand-in for the game server: the answers to the client's requests (the C2S* classes of src/, sent by NetworkManager),
// shaped as ProtocolModel's S2C* classes: {"errno": n, "errmsg": "...", "data": ...}, errno numbers from httperrorcode.
// Every request but /session/login carries ?token= (from the login answer); every POST but the login also
// &checksum=Sha1.HashEx(body + secret), the secret also from the login answer. A device login carries
// checksum = Sha1.HashEx(deviceId + Config.GetAppSecret()). A Facebook token is checked the way the Facebook
// stand-in makes it ("token-" + user id); the real server would ask Facebook.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const long TokenLife = 24 * 3600 * 1000L;

        static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }
        static string Iso(long ms) { return DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture); }
        static string Sha1Hex(string s) { return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(s))); }
        static string NewId() { return Guid.NewGuid().ToString("N").Substring(0, 24); }
        static string Str(JsonNode n) { return n?.ToString(); }
        static int Int(JsonNode n) { return int.TryParse(n?.ToString(), out int v) ? v : 0; }
        static long Long(JsonNode n) { return long.TryParse(n?.ToString(), out long v) ? v : 0; }
        static JsonNode Clone(JsonNode n) { return n?.DeepClone(); }

        JsonObject Players { get { return Store["players"].AsObject(); } }
        JsonArray List(string name) { return Store[name].AsArray(); }
        IEnumerable<JsonObject> Items(string name) { return List(name).Select(n => n.AsObject()); }
        JsonObject Find(string field, string value) { return value == null ? null : Players.Select(p => p.Value.AsObject()).FirstOrDefault(p => Str(p[field]) == value); }
        static string FacebookIdOf(string token) { return token != null && token.StartsWith("token-") ? token.Substring(6) : null; }

        JsonObject Ok(JsonNode data) { return new JsonObject { ["errno"] = C("SUCCESS"), ["errmsg"] = "", ["data"] = data }; }
        JsonObject Err(string code, string msg) { return new JsonObject { ["errno"] = C(code), ["errmsg"] = msg }; }

        JsonObject Game(string method, string path, NameValueCollection q, string body)
        {
            var handlers = new Dictionary<string, Func<JsonObject, JsonNode, NameValueCollection, JsonObject>>
            {
                ["GET /session/heartBeat"] = (p, r, _) => Ok(new JsonObject { ["timestamp"] = Now }),
                ["GET /profile/get"] = (p, r, _) => p["storage"] == null ? Err("PROFILE_NOT_EXISTS", "no profile")
                    : Ok(new JsonObject { ["storage"] = Clone(p["storage"]), ["updatedAt"] = Long(p["updatedAt"]) }),
                ["POST /profile/create"] = (p, r, _) => p["storage"] != null ? Err("PROFILE_EXISTS", "profile exists") : KeepStorage(p, r?["storage"]),
                ["POST /profile/update"] = (p, r, _) => KeepStorage(p, r?["storage"]),
                ["POST /profile/update_delta"] = UpdateDelta,
                ["POST /profile/bind"] = Bind,
                ["POST /profile/list"] = ProfileList,
                ["GET /reward"] = (p, r, _) => Ok(new JsonArray(Items("rewards").Where(l => Str(l["playerId"]) == Str(p["id"]) && Int(l["status"]) == 0).Select(Clone).ToArray())),
                ["POST /reward/claim/v2"] = ClaimRewards,
                ["POST /rewardkey/claim"] = ClaimKey,
                ["POST /likeus"] = (p, r, _) =>
                {
                    if (p["liked"] == null) AddLetter(Str(p["id"]), 4, new JsonObject { ["energy"] = -m_LikeUsReward }, null);
                    p["liked"] = true;
                    return Ok(new JsonObject());
                },
                ["GET /user_complain"] = (p, r, _) => Ok(new JsonArray(Items("complaints").Where(c => Str(c["PID"]) == Str(p["id"])).Reverse().Select(Clone).ToArray())),
                ["POST /user_complain"] = (p, r, _) => { AddComplaint(Str(p["id"]), 0, r); return Ok(new JsonObject()); },
                ["POST /user_complain/read"] = (p, r, _) =>
                {
                    foreach (JsonObject c in Items("complaints").Where(c => Str(c["PID"]) == Str(p["id"]))) c["read"] = true;
                    return Ok(new JsonObject());
                },
                ["GET /gift/to"] = (p, r, _) => Ok(new JsonArray(Items("gifts").Where(g => Str(p["fbId"]) != null && Str(g["to"]) == Str(p["fbId"])
                    && (Int(g["status"]) == 0 || Int(g["status"]) == 2) && string.CompareOrdinal(Str(g["expire"]), Iso(Now)) > 0).Select(Clone).ToArray())),
                ["GET /gift/from"] = (p, r, _) => Ok(new JsonArray(Items("gifts").Where(g => Str(p["fbId"]) != null && Str(g["from"]) == Str(p["fbId"])).Select(Clone).ToArray())),
                ["POST /gift/send"] = SendGifts,
                ["POST /gift/claim"] = ClaimGifts,
                ["POST /payment/verifyandfulfill"] = VerifyPayment,
                ["POST /payment/restore"] = (p, r, query) => (p["payments"]?.AsArray() ?? new JsonArray()).Any(x => Str(x["receipt"]) == query["paymentId"] || Str(x["transactionId"]) == query["paymentId"])
                    ? Ok(new JsonObject()) : Err("PAYMENT_NOT_EXIST", "no such payment"),
            };
            if (!handlers.TryGetValue(method + " " + path, out var handler) && path != "/session/login") return null;
            JsonNode req = null;
            if (method == "POST")
                try { req = JsonNode.Parse(body); }
                catch (Exception) { return Err("PARAMS_ERROR", "body is not JSON"); }
            if (path == "/session/login") return method == "POST" ? Login(req) : null;

            string token = q["token"];
            if (token == null || !(Store["tokens"][token] is JsonObject session)) return Err("TOKEN_ERROR", "unknown token");
            JsonObject player = Players[Str(session["pid"])].AsObject();
            if (Str(player["token"]) != token) return Err("SESSION_ERROR", "the player logged in elsewhere");
            if (Now - Long(session["seen"]) > TokenLife) return Err("TOKEN_EXPIRE", "token expired");
            if (method == "POST" && q["checksum"] != Sha1Hex(body + Str(session["secret"]))) return Err("CHECKSUM_ERROR", "bad checksum");
            session["seen"] = Now;
            return handler(player, req, q);
        }

        JsonObject Login(JsonNode r)
        {
            string fbId = Str(r?["facebookId"]), device = Str(r?["deviceId"]);
            JsonObject p;
            if (!string.IsNullOrEmpty(fbId))
            {
                if (FacebookIdOf(Str(r["facebookToken"])) != fbId) return Err("FB_AUTH_ERROR", "bad Facebook token");
                p = Find("fbId", fbId) ?? NewPlayer();
                p["fbId"] = fbId;
            }
            else
            {
                if (string.IsNullOrEmpty(device) || Str(r["checksum"]) != Sha1Hex(device + m_AppSecret)) return Err("CHECKSUM_ERROR", "bad device checksum");
                p = Find("deviceId", device) ?? NewPlayer();
                p["deviceId"] = device;
            }
            string pid = Str(p["id"]), token = Guid.NewGuid().ToString("N"), secret = Guid.NewGuid().ToString("N");
            p["token"] = token;
            JsonObject tokens = Store["tokens"].AsObject();
            foreach (string old in tokens.Where(t => Now - Long(t.Value["seen"]) > 2 * TokenLife).Select(t => t.Key).ToList()) tokens.Remove(old);
            tokens[token] = new JsonObject { ["pid"] = pid, ["secret"] = secret, ["seen"] = Now };
            JsonNode cfg = Store["config"];
            return Ok(new JsonObject
            {
                ["token"] = token, ["secret"] = secret, ["playerId"] = int.Parse(pid), ["timestamp"] = Now,
                ["g"] = Str(cfg["g"]) ?? "", ["gv"] = Str(cfg["gv"]) ?? "0",
                ["has_unread_messages"] = Items("complaints").Any(c => Str(c["PID"]) == pid && Int(c["sourceType"]) != 0 && c["read"] == null),
                ["config"] = new JsonObject { ["vipCustomer"] = Int(cfg["vipCustomer"]), ["crossPromo"] = new JsonObject() },
            });
        }

        JsonObject NewPlayer()
        {
            string id = Str(Store["nextId"]);
            Store["nextId"] = Int(Store["nextId"]) + 1;
            return (Players[id] = new JsonObject { ["id"] = id }).AsObject();
        }

        JsonObject KeepStorage(JsonObject p, JsonNode storage)
        {
            if (!(storage is JsonObject)) return Err("PARAMS_ERROR", "no storage");
            p["storage"] = Clone(storage);
            p["updatedAt"] = Now;
            return Ok(new JsonObject { ["updatedAt"] = Now });
        }

        // The body maps dotted paths ("storage.currency", "storage.mapProxy._maps.0._levs.3") to their new values.
        JsonObject UpdateDelta(JsonObject p, JsonNode r, NameValueCollection q)
        {
            if (p["storage"] == null) return Err("PROFILE_NOT_EXISTS", "no profile");
            if (!(r is JsonObject changes)) return Err("PARAMS_ERROR", "no changes");
            var root = new JsonObject { ["storage"] = Clone(p["storage"]) };
            foreach (var kv in changes.Where(kv => kv.Key.StartsWith("storage.")).ToList()) SetPath(root, kv.Key, Clone(kv.Value));
            p["storage"] = Clone(root["storage"]);
            p["updatedAt"] = Now;
            return Ok(new JsonObject { ["updatedAt"] = Now });
        }

        static JsonNode GetPath(JsonNode n, string path)
        {
            foreach (string k in path.Split('.'))
                n = n is JsonArray a ? (int.TryParse(k, out int i) && i < a.Count ? a[i] : null) : n is JsonObject o ? o[k] : null;
            return n;
        }

        static void SetPath(JsonNode root, string path, JsonNode value)
        {
            string[] keys = path.Split('.');
            JsonNode n = root;
            for (int i = 0; i < keys.Length; i++)
            {
                JsonNode next = i == keys.Length - 1 ? value : GetPath(n, keys[i]) ?? (int.TryParse(keys[i + 1], out _) ? new JsonArray() : new JsonObject());
                if (n is JsonArray a)
                {
                    int at = int.Parse(keys[i]);
                    while (a.Count <= at) a.Add(null);
                    if (a[at] != next) a[at] = next;
                }
                else if (n[keys[i]] != next) n[keys[i]] = next;
                n = next;
            }
        }

        JsonObject Bind(JsonObject p, JsonNode r, NameValueCollection q)
        {
            string fbId = FacebookIdOf(q["facebookToken"]);
            if (fbId == null) return Err("FB_AUTH_ERROR", "bad Facebook token");
            JsonObject other = Find("fbId", fbId);
            if (other != null && other != p) return Err("PROFILE_EXISTS", "the Facebook id has a profile");
            p["fbId"] = fbId;
            return Ok(new JsonObject());
        }

        // Friends' profiles: only the routes asked for (e.g. "storage.currency._lv").
        JsonObject ProfileList(JsonObject p, JsonNode r, NameValueCollection q)
        {
            var list = new JsonArray();
            foreach (JsonNode id in r?["facebookIds"]?.AsArray() ?? new JsonArray())
            {
                JsonObject friend = Find("fbId", Str(id));
                if (friend?["storage"] == null) continue;
                var src = new JsonObject { ["storage"] = Clone(friend["storage"]) };
                var data = new JsonObject { ["storage"] = new JsonObject() };
                foreach (JsonNode route in r["routes"]?.AsArray() ?? new JsonArray())
                    if (GetPath(src, Str(route)) is JsonNode v) SetPath(data, Str(route), Clone(v));
                list.Add(new JsonObject { ["facebookId"] = Str(id), ["data"] = data });
            }
            return Ok(list);
        }

        JsonObject ClaimRewards(JsonObject p, JsonNode r, NameValueCollection q)
        {
            var list = new JsonArray();
            foreach (JsonNode id in r?["rewardIds"]?.AsArray() ?? new JsonArray())
            {
                JsonObject letter = Items("rewards").FirstOrDefault(l => Str(l["_id"]) == Str(id) && Str(l["playerId"]) == Str(p["id"]) && Int(l["status"]) == 0);
                if (letter != null) { letter["status"] = 1; letter["updatedAt"] = Iso(Now); }
                list.Add(new JsonObject { ["id"] = Str(id), ["status"] = letter != null });
            }
            return Ok(list);
        }

        JsonObject ClaimKey(JsonObject p, JsonNode r, NameValueCollection q)
        {
            string key = Str(r?["rewardkey"]);
            if (string.IsNullOrEmpty(key)) return Err("RewardKeyError", "no key");
            if (!(Store["rewardKeys"][key] is JsonObject k)) return Err("RewardKeyNotExistError", "no such key");
            if (Long(k["expire"]) > 0 && Now > Long(k["expire"])) return Err("RewardKeyExpireError", "key expired");
            JsonArray used = (k["used"] ??= new JsonArray()).AsArray();
            if (used.Any(u => Str(u) == Str(p["id"]))) return Err("RewardKeyAlreadyClaimedError", "key already claimed");
            used.Add(Str(p["id"]));
            return Ok(new JsonObject { ["energy"] = Int(k["energy"]), ["diamond"] = Int(k["diamond"]), ["coin"] = Int(k["coin"]) });
        }

        JsonObject SendGifts(JsonObject p, JsonNode r, NameValueCollection q)
        {
            string me = Str(p["fbId"]);
            if (me == null) return Err("FB_AUTH_ERROR", "not bound to Facebook");
            bool ask = r?["ask"] is JsonNode a && (bool)a;
            var sent = new JsonObject();
            foreach (JsonNode to in r?["targets"]?.AsArray() ?? new JsonArray())
                sent[Str(to)] = Str(AddGift(me, Str(to), 0, ask, ask ? 2 : 0, 0, Str(GetPath(p, "storage.basic._fbName")))["_id"]);
            return Ok(sent);
        }

        // Helping a friend who asked (a claimed help request) sends them an energy gift.
        JsonObject ClaimGifts(JsonObject p, JsonNode r, NameValueCollection q)
        {
            var result = new JsonObject();
            foreach (JsonNode id in r?["giftIds"]?.AsArray() ?? new JsonArray())
            {
                JsonObject g = Items("gifts").FirstOrDefault(x => Str(x["_id"]) == Str(id) && Str(x["to"]) == Str(p["fbId"]) && (Int(x["status"]) == 0 || Int(x["status"]) == 2));
                if (g != null && Int(g["status"]) == 2) AddGift(Str(p["fbId"]), Str(g["from"]), 0, true, 0, 0, Str(GetPath(p, "storage.basic._fbName")));
                if (g != null) { g["status"] = 1; g["updatedAt"] = Iso(Now); }
                result[Str(id)] = g != null;
            }
            return Ok(result);
        }

        JsonObject VerifyPayment(JsonObject p, JsonNode r, NameValueCollection q)
        {
            string tid = Str(r?["transactionId"]), receipt = Str(r?["receipt"]), product = Str(r?["productId"]);
            if (string.IsNullOrEmpty(tid) || string.IsNullOrEmpty(receipt) || string.IsNullOrEmpty(product)) return Err("PAYMENT_VERIFY_ERROR", "receipt not verified");
            JsonArray payments = (p["payments"] ??= new JsonArray()).AsArray();
            bool duplicate = payments.Any(x => Str(x["transactionId"]) == tid);
            if (!duplicate) payments.Add(new JsonObject { ["transactionId"] = tid, ["productId"] = product, ["receipt"] = receipt, ["time"] = Now });
            return Ok(new JsonObject { ["iapCount"] = payments.Count, ["duplicate"] = duplicate });
        }

        JsonObject AddLetter(string pid, int type, JsonNode content, JsonNode info)
        {
            string now = Iso(Now);
            var letter = new JsonObject
            {
                ["_id"] = NewId(), ["updatedAt"] = now, ["createdAt"] = now, ["playerId"] = int.Parse(pid), ["type"] = type, ["status"] = 0, ["__v"] = 0,
                ["content"] = new JsonObject { ["energy"] = Int(content?["energy"]), ["diamond"] = Int(content?["diamond"]), ["coin"] = Int(content?["coin"]) },
                ["info"] = new JsonObject { ["title"] = Str(info?["title"]) ?? "", ["message"] = Str(info?["message"]) ?? "" },
            };
            List("rewards").Add(letter);
            return letter;
        }

        // sourceType 0 is the player's message, anything else a support reply (unread until /user_complain/read).
        JsonObject AddComplaint(string pid, int source, JsonNode from)
        {
            long now = Now;
            var c = new JsonObject
            {
                ["_id"] = NewId(), ["createdAt"] = Iso(now), ["updateAt"] = Iso(now), ["_svrTs"] = now, ["__v"] = 0, ["PID"] = int.Parse(pid), ["sourceType"] = source,
                ["_serverDate"] = DateTimeOffset.FromUnixTimeMilliseconds(now).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                ["IAP"] = double.TryParse(Str(from?["IAP"]), NumberStyles.Float, CultureInfo.InvariantCulture, out double iap) ? iap : 0,
            };
            foreach (string f in new[] { "user_message", "reply_message", "PT", "email", "LevelId", "FBID", "FBName", "DeviceModule", "OSVersion", "CPU", "MemorySize" })
                c[f] = Str(from?[f]) ?? "";
            if (source == 0) c["read"] = true;
            List("complaints").Add(c);
            return c;
        }

        // status 0 open, 1 claimed, 2 a help request; type 0 energy, 1 coins (content.amount).
        JsonObject AddGift(string from, string to, int type, bool ask, int status, int amount, string name)
        {
            long now = Now;
            var g = new JsonObject
            {
                ["_id"] = NewId(), ["updatedAt"] = Iso(now), ["createdAt"] = Iso(now), ["expire"] = Iso(now + 7 * 24 * 3600 * 1000L), ["__v"] = 0,
                ["from"] = from, ["to"] = to, ["status"] = status, ["type"] = type, ["ask"] = ask, ["name"] = name ?? "", ["content"] = new JsonObject { ["amount"] = amount },
            };
            List("gifts").Add(g);
            return g;
        }
    }
}
