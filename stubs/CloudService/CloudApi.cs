// The routes of the cloud stand-in under /api/ that the client calls: accounts, devices and their tokens,
// clips with the server's classification of text, pins, SMS and usage logs, and the batch route. Each change is
// published to the account's topic of the broker, as the push notifications the client reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public class CloudApi
    {
        /// <summary>
        /// The client's content types, in the order of their numbers (the history filter sends numbers).
        /// </summary>
        public static readonly string[] ContentTypes =
        {
            "None", "Text", "Url", "Phone", "Address", "Image", "EmailAddress", "Email", "Code", "Document", "File",
            "FileDrop", "Html", "Location", "NotDefined", "PhoneNumber", "PlainText", "RichTextChrome", "RichTextIE",
            "RichTextUnknown", "RichTextWindowsImage", "RichTextWord", "Unknown", "WebLink", "Website"
        };

        private static readonly Regex UrlPattern = new Regex(@"^(https?://|www\.)\S+$", RegexOptions.IgnoreCase);
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex PhonePattern = new Regex(@"^\+?[\d\s().-]+$");
        private static readonly Regex AddressPattern = new Regex(
            @"^\d+\s+\S.*\b(street|st|avenue|ave|road|rd|boulevard|blvd|lane|ln|drive|dr|way|court|ct|place|pl)\b", RegexOptions.IgnoreCase);

        private readonly object _lock = new object();
        private readonly Broker _broker;
        private readonly Random _random = new Random();
        private readonly Dictionary<string, Account> _codes = new Dictionary<string, Account>();
        private readonly Dictionary<string, Device> _tokens = new Dictionary<string, Device>();

        public CloudApi(Broker broker)
        {
            _broker = broker;
            SentSms = new List<string>();
            Logs = new List<JObject>();
        }

        /// <summary>The phone numbers an install link was sent to.</summary>
        public List<string> SentSms { get; private set; }

        /// <summary>The usage entries received.</summary>
        public List<JObject> Logs { get; private set; }

        public Reply Handle(string method, string route, string filters, string authorization, string body)
        {
            lock (_lock)
            {
                var caller = Caller(authorization);
                if (authorization != null && caller == null)
                    return Reply.Error(401, "Unknown token");
                var json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                var parts = route.Split('/');
                var id = parts.Length > 2 ? Uri.UnescapeDataString(parts[2]) : null;
                var resource = parts.Length > 1 ? parts[0] + "/" + parts[1] : parts[0];

                if (resource == "batch" && method == "POST")
                    return Batch(json, authorization);
                if (resource == "v1/code" && method == "GET")
                    return NewCode(caller == null ? null : caller.Account);
                if (resource == "v1/devices" && method == "POST")
                    return RegisterDevice(json);
                if (resource == "v1/sms" && method == "POST")
                    return SendSms(json);

                // Every other route acts on the caller's account.
                if (caller == null)
                    return Reply.Error(401, "Authorization required");
                var account = caller.Account;
                switch (method + " " + resource + (id == null ? string.Empty : "/{id}"))
                {
                    case "GET v1/devices":
                        return Reply.Ok(new JObject { ["Results"] = new JArray(account.Devices.Select(d => d.ToJson())) });
                    case "PUT v1/devices":
                        return RenameDevice(account, json);
                    case "DELETE v1/devices/{id}":
                        return RemoveDevice(account, id);
                    case "POST v1/clipboards":
                        return WriteClip(caller, json);
                    case "GET v1/clipboards":
                        return History(account, filters);
                    case "DELETE v1/clipboards":
                        account.Clips.Clear();
                        Publish(account, "ClearClipboardHistory", new JObject());
                        return Reply.Ok();
                    case "GET v1/clipboards/{id}":
                        return id == "ticket" ? Ticket() : WithClip(account, id, clip => Reply.Ok(clip));
                    case "DELETE v1/clipboards/{id}":
                        return WithClip(account, id, clip =>
                        {
                            account.Clips.Remove(clip);
                            Publish(account, "RemoveClipboardItem", new JObject { ["ItemId"] = id });
                            return Reply.Ok();
                        });
                    case "GET v1/pins":
                        return Reply.Ok(new JObject { ["Results"] = new JArray(account.Clips.Where(c => (bool)c["IsPinned"])) });
                    case "POST v1/pins":
                        return SetPinned(account, (string)json["ItemId"], true);
                    case "DELETE v1/pins/{id}":
                        return SetPinned(account, id, false);
                    case "POST v1/log":
                        Logs.Add(json);
                        return Reply.Ok();
                    default:
                        return Reply.Error(404, "No such route");
                }
            }
        }

        /// <summary>
        /// The type the service gives a text: Url, EmailAddress, Phone (7 to 15 digits) or Address, else Text.
        /// </summary>
        public static string Classify(string content)
        {
            var text = (content ?? string.Empty).Trim();
            if (UrlPattern.IsMatch(text))
                return "Url";
            if (EmailPattern.IsMatch(text))
                return "EmailAddress";
            var digits = text.Count(char.IsDigit);
            if (PhonePattern.IsMatch(text) && digits >= 7 && digits <= 15)
                return "Phone";
            if (AddressPattern.IsMatch(text))
                return "Address";
            return "Text";
        }

        private Device Caller(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Pair "))
                return null;
            Device device;
            return _tokens.TryGetValue(authorization.Substring(5), out device) ? device : null;
        }

        /// <summary>
        /// A code that creates a new account when a device registers with it, or, for a caller, pairs with its account.
        /// </summary>
        private Reply NewCode(Account account)
        {
            string code;
            do
            {
                code = _random.Next(0, 1000000).ToString("D6");
            } while (_codes.ContainsKey(code));
            _codes[code] = account;
            return Reply.Ok(new JObject { ["Code"] = code, ["CreatedAt"] = DateTime.UtcNow });
        }

        private Reply RegisterDevice(JObject json)
        {
            var code = (string)json["ActivationCode"] ?? string.Empty;
            Account account;
            if (!_codes.TryGetValue(code, out account))
                return Reply.Error(404, "Unknown code");
            var deviceId = (string)json["DeviceId"];
            if (string.IsNullOrEmpty(deviceId))
                return Reply.Error(400, "DeviceId required");
            _codes.Remove(code);
            if (account == null)
                account = new Account { NotificationTag = "account-" + Guid.NewGuid().ToString("N") };

            RemoveTokens(account.Devices.Where(d => d.DeviceId == deviceId).ToList(), account);
            var device = new Device
            {
                Account = account,
                DeviceId = deviceId,
                DeviceName = (string)json["DeviceName"],
                DeviceType = (string)json["DeviceType"],
                CreatedAt = DateTime.UtcNow
            };
            account.Devices.Add(device);
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = device;
            Publish(account, "NewDevice", new JObject { ["DeviceId"] = device.DeviceId, ["DeviceName"] = device.DeviceName, ["DeviceType"] = device.DeviceType });
            return Reply.Ok(new JObject { ["Token"] = token, ["NotificationTag"] = account.NotificationTag });
        }

        private Reply RenameDevice(Account account, JObject json)
        {
            var device = account.Devices.FirstOrDefault(d => d.DeviceId == (string)json["DeviceId"]);
            if (device == null)
                return Reply.Error(404, "Unknown device");
            device.DeviceName = (string)json["DeviceName"];
            return Reply.Ok();
        }

        private Reply RemoveDevice(Account account, string deviceId)
        {
            var devices = account.Devices.Where(d => d.DeviceId == deviceId).ToList();
            if (devices.Count == 0)
                return Reply.Error(404, "Unknown device");
            RemoveTokens(devices, account);
            Publish(account, "RemoveDevice", new JObject { ["DeviceId"] = deviceId });
            return Reply.Ok();
        }

        private void RemoveTokens(List<Device> devices, Account account)
        {
            foreach (var device in devices)
            {
                account.Devices.Remove(device);
                foreach (var token in _tokens.Where(t => t.Value == device).Select(t => t.Key).ToList())
                    _tokens.Remove(token);
            }
        }

        private Reply SendSms(JObject json)
        {
            var number = (string)json["PhoneNumber"];
            if (string.IsNullOrWhiteSpace(number) || number.Count(char.IsDigit) < 7)
                return Reply.Error(400, "Invalid phone number");
            SentSms.Add(number);
            return Reply.Ok();
        }

        private Reply WriteClip(Device caller, JObject json)
        {
            var content = (string)json["Content"];
            if (string.IsNullOrEmpty(content))
                return Reply.Error(400, "Content required");
            var sentType = (string)json["Type"] ?? "Text";
            var type = sentType == "Text" ? Classify(content) : sentType;
            var raw = json["RawContent"] as JObject;
            var app = raw == null ? null : raw["SourceApplicationData"] as JObject;
            var clip = new JObject
            {
                ["ItemId"] = Guid.NewGuid().ToString("N"),
                ["Content"] = content,
                ["Type"] = type,
                ["CreatedAt"] = DateTime.UtcNow,
                ["ContentHash"] = json["ContentHash"],
                ["DeviceId"] = caller.DeviceId,
                ["SourceApp"] = app == null ? null : app["DisplayName"],
                ["IsPinned"] = false,
                ["Metadata"] = null
            };
            if (raw != null)
                clip["RawContent"] = raw;
            caller.Account.Clips.Insert(0, clip);

            var itemId = (string)clip["ItemId"];
            Publish(caller.Account, "NewClipboardItem", new JObject
            {
                ["ContentId"] = itemId,
                ["ItemId"] = itemId,
                ["ContentType"] = type,
                ["ShowNotification"] = true,
                ["Message"] = content.Length > 100 ? content.Substring(0, 100) : content
            });
            if (type != sentType)
                Publish(caller.Account, "UpdateClipboardItem", new JObject { ["ItemId"] = itemId });
            return Reply.Ok(new JObject { ["ItemId"] = itemId, ["Type"] = type });
        }

        /// <summary>
        /// The newest clips of the filter's types made before CreatedBefore, at most ItemCount of them.
        /// </summary>
        private Reply History(Account account, string filters)
        {
            var filter = string.IsNullOrEmpty(filters) ? new JObject() : JObject.Parse(filters);
            var types = filter["Types"] == null ? null : new HashSet<string>(filter["Types"].Select(t => t.Type == JTokenType.Integer ? ContentTypes[(int)t] : (string)t));
            var count = filter["ItemCount"] == null ? 25 : (int)filter["ItemCount"];
            var before = filter["CreatedBefore"] == null ? (DateTimeOffset?)null : filter["CreatedBefore"].ToObject<DateTimeOffset>();
            var page = account.Clips
                .Where(c => types == null || types.Contains((string)c["Type"]))
                .Where(c => before == null || new DateTimeOffset((DateTime)c["CreatedAt"]) < before.Value)
                .OrderByDescending(c => (DateTime)c["CreatedAt"])
                .Take(count);
            return Reply.Ok(new JObject { ["Results"] = new JArray(page) });
        }

        private Reply SetPinned(Account account, string itemId, bool pinned)
        {
            return WithClip(account, itemId, clip =>
            {
                clip["IsPinned"] = pinned;
                Publish(account, pinned ? "NewPinItem" : "RemovePinItem", new JObject { ["ItemId"] = itemId });
                return Reply.Ok();
            });
        }

        private static Reply WithClip(Account account, string itemId, Func<JObject, Reply> action)
        {
            var clip = account.Clips.FirstOrDefault(c => (string)c["ItemId"] == itemId);
            return clip == null ? Reply.Error(404, "Unknown item") : action(clip);
        }

        /// <summary>
        /// A write SAS for a new blob in the public-read container of the development storage account (Azurite).
        /// </summary>
        private static Reply Ticket()
        {
            var container = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudBlobClient().GetContainerReference("clips");
            container.CreateIfNotExists(BlobContainerPublicAccessType.Blob);
            var blob = container.GetBlockBlobReference(Guid.NewGuid().ToString("N"));
            var sas = blob.GetSharedAccessSignature(new SharedAccessBlobPolicy
            {
                Permissions = SharedAccessBlobPermissions.Write | SharedAccessBlobPermissions.Create,
                SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddHours(1)
            });
            return Reply.Ok(new JObject { ["SasToken"] = sas, ["Url"] = blob.Uri.ToString() });
        }

        /// <summary>
        /// Runs each inner request against the same routes, and answers one response per request, in order.
        /// </summary>
        private Reply Batch(JObject json, string authorization)
        {
            var responses = new JArray();
            foreach (var item in (JArray)json["Requests"] ?? new JArray())
            {
                var url = ((string)item["RelativeUrl"] ?? string.Empty).TrimStart('/');
                var reply = url.StartsWith("api/")
                    ? Handle(((string)item["Method"] ?? "GET").ToUpperInvariant(), url.Substring(4), null, authorization, (string)item["Body"])
                    : Reply.Error(404, "No such route");
                responses.Add(new JObject
                {
                    ["Code"] = reply.Code == 204 ? 200 : reply.Code,
                    ["Headers"] = new JArray(),
                    ["Body"] = reply.Body == null ? string.Empty : reply.Body.ToString(Formatting.None)
                });
            }
            return Reply.Ok(new JObject { ["Responses"] = responses });
        }

        private void Publish(Account account, string category, JObject properties)
        {
            properties["category"] = category;
            _broker.Publish(account.NotificationTag, properties);
        }

        private class Account
        {
            public readonly List<Device> Devices = new List<Device>();
            public readonly List<JObject> Clips = new List<JObject>();
            public string NotificationTag;
        }

        private class Device
        {
            public Account Account;
            public string DeviceId;
            public string DeviceName;
            public string DeviceType;
            public DateTime CreatedAt;

            public JObject ToJson()
            {
                return new JObject { ["CreatedAt"] = CreatedAt, ["DeviceId"] = DeviceId, ["DeviceName"] = DeviceName, ["DeviceType"] = DeviceType };
            }
        }
    }
}
