using System;
using System.IO;
using Newtonsoft.Json;

namespace LanvoRo.Banner
{
    /// <summary>
    /// Tracks a fixed demo window that starts at the first recorded use. The start time is stored
    /// as JSON in the app folder, so it carries over between sessions.
    /// </summary>
    public static class BannerGracePeriod
    {
        private const int GracePeriodDays = 15;
        private const string GraceFileName = "banner_grace.json";

        /// <summary>
        /// Returns true if the 15-day demo grace period has fully expired.
        /// Saves the First Use Date to the app folder on the first run.
        /// </summary>
        public static bool IsGracePeriodExpired()
        {
            try
            {
                string graceFilePath = GetGraceFilePath();

                if (!File.Exists(graceFilePath))
                {
                    // No record exists (or it was deleted), save the current moment as First Use Date
                    SaveFirstUseDate(graceFilePath, DateTime.UtcNow);
                    return false;
                }

                DateTime firstUse = ReadFirstUseDate(graceFilePath);
                // Both times are UTC, so time zones and daylight saving do not change the count.
                // For example, a first use 10 days and 6 hours ago gives 10.25.
                double daysPassed = (DateTime.UtcNow - firstUse).TotalDays;

                // Expires once 15 full days have passed. A count of 14.99 still returns false.
                return daysPassed >= GracePeriodDays;
            }
            catch (Exception)
            {
                // If we somehow can't read/write the file due to permissions, optimally assume they are still safe
                // so we don't bother a user who is genuinely using it.
                return false;
            }
        }

        private static string GetGraceFilePath()
        {
            return Path.Combine(AppConfig.Instance.Paths.AppFolderPath, GraceFileName);
        }

        private static void SaveFirstUseDate(string filePath, DateTime date)
        {
            var data = new GraceData { FirstUseDate = date };
            string json = JsonConvert.SerializeObject(data, Formatting.Indented);
            File.WriteAllText(filePath, json);
        }

        private static DateTime ReadFirstUseDate(string filePath)
        {
            string json = File.ReadAllText(filePath);
            // Empty text makes DeserializeObject return null. A missing FirstUseDate field leaves
            // default(DateTime). Either way the window restarts from now.
            var data = JsonConvert.DeserializeObject<GraceData>(json);

            // Failsafe in case the json was somehow emptied
            if (data == null || data.FirstUseDate == default(DateTime))
            {
                DateTime now = DateTime.UtcNow;
                SaveFirstUseDate(filePath, now);
                return now;
            }

            return data.FirstUseDate;
        }

        private class GraceData
        {
            public DateTime FirstUseDate { get; set; }
        }
    }
}
