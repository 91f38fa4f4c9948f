using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LanvoRo
{
    /// <summary>
    /// Keeps per-command run counts in memory, sends them once on shutdown, and falls back to a
    /// local JSON file that InitializeCache merges back in.
    /// </summary>
    public static class LanvoRoTelemetry
    {
        private static readonly HttpClient _client = new HttpClient();
        private const string ApiUrl = "https://telemetry.example/wp-json/revit-plugin/v1/log";
        private const string SecretToken = "YOUR_TELEMETRY_TOKEN";

        private static string _pluginName = "AutoSave";
        private static string _group = "others";
        
        private static string _savedRevitVersion = "Unknown";
        private static string _savedUsername = "Unknown";

        // Giảm bộ nhớ: 1 Key duy nhất cho mỗi Command
        private static readonly Dictionary<string, int> _commandCache = new Dictionary<string, int>();
        /// <summary>
        /// Guards the counters and the saved user and version fields; every public method takes it.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Cấu hình (gọi 1 lần lúc Startup của Plugin)
        /// </summary>
        public static void Configure(string pluginName, string group)
        {
            lock (_lock)
            {
                if (!string.IsNullOrEmpty(pluginName)) _pluginName = pluginName;
                // Group is stored lower-cased, so "Others" and "others" report the same.
                if (!string.IsNullOrEmpty(group)) _group = group.ToLower();
            }
        }

        /// <summary>
        /// Cập nhật username và revit version cho payload
        /// </summary>
        public static void SetRevitUserInfo(string username, string revitVersion)
        {
            lock (_lock)
            {
                if (!string.IsNullOrEmpty(username)) _savedUsername = username;
                if (!string.IsNullOrEmpty(revitVersion)) _savedRevitVersion = revitVersion;
            }
        }

        private static string GetTelemetryFilePath()
        {
            // Depends on _pluginName, so Configure must run before InitializeCache or the file is
            // looked up under the default name.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LanvoRo", _pluginName, "telemetry.json");
        }

        /// <summary>
        /// Phục hồi Telemetry cache từ đợt lỗi trước đó
        /// </summary>
        public static void InitializeCache()
        {
            lock (_lock)
            {
                try
                {
                    var path = GetTelemetryFilePath();
                    if (File.Exists(path))
                    {
                        var json = File.ReadAllText(path);
                        var loaded = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
                        if (loaded != null)
                        {
                            foreach (var kv in loaded)
                            {
                                // Loaded counts overwrite, not add to, any count already recorded
                                // for the same command.
                                _commandCache[kv.Key] = kv.Value;
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Ghi nhận tần suất lệnh vào RAM (Tính năng Gộp Dữ Liệu & Batching)
        /// </summary>
        public static void RecordCommand(string commandName, string revitVersion, string username)
        {
            // Null or empty names are dropped so the dictionary never receives a null key.
            if (string.IsNullOrEmpty(commandName)) return;

            lock (_lock)
            {
                // The latest non-empty values win; empty ones keep the previous user and version.
                if (!string.IsNullOrEmpty(revitVersion)) _savedRevitVersion = revitVersion;
                if (!string.IsNullOrEmpty(username)) _savedUsername = username;

                // Giảm tải RAM cực đoan: Key lưu duy nhất tên CommandName
                if (_commandCache.ContainsKey(commandName))
                {
                    _commandCache[commandName]++;
                }
                else
                {
                    _commandCache[commandName] = 1;
                }
            }
        }

        /// <summary>
        /// Đẩy tổng hợp Telemetry
        /// </summary>
        public static void SendTelemetryOnShutdown()
        {
            string payload;
            string summaryCounts;
            var telemetryPath = string.Empty;

            lock (_lock)
            {
                // Nothing recorded means nothing is sent and the backup file stays as it is.
                if (_commandCache.Count == 0) return;

                // One line per command, e.g. two runs of A and one of B give "A x2\nB x1".
                summaryCounts = string.Join("\n", _commandCache.Select(kvp => $"{kvp.Key} x{kvp.Value}"));
            }

            // Lưu thời gian chuẩn (24h)
            var now = DateTime.Now.ToString("dd-MM HH:mm");

            // The payload shows local time and UTC+7, e.g. "05-03 14:20 | 14:20" on a UTC+7
            // machine.
            var vietnamTime = GetVietnamTime().ToString("HH:mm");
            var timeString = $"{now} | {vietnamTime}";

            var dataPacket = new
            {
                group = _group,
                user = _savedUsername,
                revitVer = _savedRevitVersion,
                pluginVer = AppConfig.AssemVersion,
                command = summaryCounts,
                time = timeString
            };
            
            payload = Newtonsoft.Json.JsonConvert.SerializeObject(dataPacket);
            telemetryPath = GetTelemetryFilePath();

            // Runs on the thread pool so the 2.5 s wait below cannot deadlock on the UI context.
            var postTask = Task.Run(async () =>
            {
                try
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Post, ApiUrl))
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
                    {
                        request.Headers.Add("X-Plugin-Token", SecretToken);
                        request.Content = new StringContent(payload, Encoding.UTF8, "application/json");

                        var response = await _client.SendAsync(request, cts.Token).ConfigureAwait(false);
                        return response.IsSuccessStatusCode;
                    }
                }
                catch
                {
                    return false;
                }
            });

            bool isSuccess = false;
            try
            {
                // Waits slightly longer than the 2 s request timeout; a timeout or fault counts as
                // failure.
                isSuccess = postTask.Wait(2500) && postTask.Result;
            }
            catch
            {
                isSuccess = false;
            }

            lock (_lock)
            {
                if (isSuccess)
                {
                    // Gửi thành công: Xóa mọi telemetry offline kèm cache RAM
                    try
                    {
                        if (File.Exists(telemetryPath))
                            File.Delete(telemetryPath);
                    }
                    catch { }
                    // Clearing only after a confirmed send keeps the counts for the file backup
                    // otherwise.
                    _commandCache.Clear();
                }
                else
                {
                    // Gửi thất bại (VD mất mạng, server sập): Lưu Cache lỗi xuống LocalAppData
                    try
                    {
                        var dir = Path.GetDirectoryName(telemetryPath);
                        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                            Directory.CreateDirectory(dir);

                        var backup = JsonConvert.SerializeObject(_commandCache, Formatting.Indented);
                        // Overwrites the previous file; counts from it are included only if
                        // InitializeCache merged them in earlier.
                        File.WriteAllText(telemetryPath, backup);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Gửi log telemetry mỗi khi người dùng thực thi một plugin (Fire-and-forget)
        /// </summary>
        public static void SendLog(string group, string revitVersion, string commandName)
        {
            // Dùng Task.Run để gửi dữ liệu ngầm (Non-blocking) mà không làm đứng Revit UI
            Task.Run(async () =>
            {
                try
                {
                    // Uses the OS account name, unlike the shutdown summary, which uses the Revit
                    // username.
                    string username = Environment.UserName;

                    var now = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    var dataPacket = new
                    {
                        group = group.ToLower(),
                        user = username,
                        revitVer = revitVersion, // Truyền biến Revit Version vào payload
                        pluginVer = AppConfig.AssemVersion,
                        command = commandName,
                        time = now
                    };
                    var jsonPayload = Newtonsoft.Json.JsonConvert.SerializeObject(dataPacket);
                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                    using (var request = new HttpRequestMessage(HttpMethod.Post, ApiUrl))
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                    {
                        request.Headers.Add("X-Plugin-Token", SecretToken);
                        request.Content = content;
                        var response = await _client.SendAsync(request, cts.Token).ConfigureAwait(false);
                    }
                }
                catch
                {
                    // Nuốt lỗi im lặng (Silently fail) để không gây phiền hà, lag cho người dùng nếu mất mạng
                }
            });
        }

        /// <summary>
        /// Falls back to a fixed UTC+7 offset when the Windows zone ID is not found.
        /// </summary>
        private static DateTime GetVietnamTime()
        {
            var utc = DateTime.UtcNow;
            try
            {
                TimeZoneInfo vnTimeZone = TimeZoneInfo.FindSystemTimeZoneById("SE Asia Standard Time");
                return TimeZoneInfo.ConvertTimeFromUtc(utc, vnTimeZone);
            }
            catch
            {
                // Trong trường hợp TimeZoneInfo không tìm thấy ID (Mac/Linux hoặc hệ thống khác)
                // Cộng thủ công hoặc trả về UTC + 7h
                return utc.AddHours(7);
            }
        }
    }
}
