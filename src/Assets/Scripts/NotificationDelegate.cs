/*
 * Schedules local mobile notifications. On start it initialises MobileNotification and cancels all
 * pending notifications; on quit it queues happy-hour, come-back and quest reminders again. Each
 * text comes from a random message key of a PlatformActionLibrary entry, localized by
 * LocaleManager and split on '|' into a bar line and a description, so every such localized string
 * needs at least one '|'. Delays are passed as seconds from now, and each kind of reminder passes
 * its own fixed first argument to MobileNotification.Create.
 */
using System;
using System.Linq;
using UnityEngine;
using Utilities;


public class NotificationDelegate : MonoBehaviour
{
    void Awake() {
        MobileNotification.Init();
        // Cancelling here clears the reminders queued at the last quit; OnApplicationQuit queues
        // fresh ones.
        MobileNotification.CancelAll();
    }

    void OnApplicationQuit() {
        HappyTime();
        ComeBack();
        QuestNotify();
    }

    private void ComeBack() {
        string title = LocaleManager.instance.GetItem("notificationTitle");

        string[] text = LocaleManager.instance.GetItem(PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.COME_PLAY_1_DAY).message.GetRandomElement()).Split('|');
        string bar = text[0];
        string description = text[1];
        // 86400, 259200 and 432000 seconds are 1, 3 and 5 days, so three reminders are queued at
        // those offsets from quit time.
        MobileNotification.Create(43360, bar, title, description, 86400);

        text = LocaleManager.instance.GetItem(PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.COME_PLAY_3_DAY).message.GetRandomElement()).Split('|');
        bar = text[0];
        description = text[1];
        MobileNotification.Create(43361, bar, title, description, 259200);

        text = LocaleManager.instance.GetItem(PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.COME_PLAY_5_DAY).message.GetRandomElement()).Split('|');
        bar = text[0];
        description = text[1];
        MobileNotification.Create(43362, bar, title, description, 432000);
    }

    private void QuestNotify() {
        string title = LocaleManager.instance.GetItem("notificationTitle");
        string barText = string.Empty;
        int type = 0;
        // With fewer than three current daily quests the new-quest message is chosen; otherwise
        // the has-quests one is used, each with its own first argument.
        if (QuestManager.instance.currentDailyQuests.Count < 3) {
            barText = LocaleManager.instance.GetItem(PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.NEW_DAILY_QUEST).message.GetRandomElement());
            type = 43368;
        } else {
            barText = LocaleManager.instance.GetItem(PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.HAS_QUESTS).message.GetRandomElement());
            type = 43369;
        }

        string[] notifyText = barText.Split('|');
        string bar = notifyText[0];
        string description = notifyText[1];
        // questNotyfiTime must be "H:M:S", with all three parts present and parseable as integers.
        string[] notifyTime = Controls.instance.questNotyfiTime.Split(':');
        DateTime notifyDate = DateTime.Now.Date.AddDays(1);
        notifyDate = new DateTime(
            notifyDate.Year,
            notifyDate.Month,
            notifyDate.Day,
            int.Parse(notifyTime[0]),
            int.Parse(notifyTime[1]),
            int.Parse(notifyTime[2]));
        // The reminder fires at that clock time tomorrow: quitting at 20:00 with "10:00:00" gives
        // 14 hours, 50400 seconds.
        int seconds = (int)(notifyDate - DateTime.Now).TotalSeconds;

        MobileNotification.Create(type, bar, title, description, seconds);
    }

    private void HappyTime() {

        string title = LocaleManager.instance.GetItem("notificationTitle");
        int i = 1;
        // Only the first five happyTime entries are used; i counts every entry, skipped ones
        // included, and picks its identifier.
        foreach (var itemTime in Controls.instance.happyTime) {
            if (i > 5) {
                break;
            }
            string[] text = LocaleManager.instance.GetItem(PlatformActionLibrary.instance.GetItem(PlatformActionLibrary.HAPPY_HOURS).message.GetRandomElement()).Split('|');
            string bar = text[0];
            string description = text[1];
            double delay = 0;
            // Each entry has six space-separated fields: seconds, minutes, hours, day of month,
            // month and day of week, where '*' takes the current value.
            string[] time = itemTime.Split(' ');

            string seconds = time[0];
            string minutes = time[1];
            string hours = time[2];
            string dayMonth = time[3];
            string month = time[4];
            string dayWeek = time[5];
            // parsed starts at DateTime's minimum (year 1, January 1, midnight), and each field is
            // added as an offset, so adding Year-1 years reaches the current year.
            DateTime parsed = new DateTime();
            parsed = parsed.AddYears(DateTime.Now.Year - 1);
            parsed = (month == "*") ? parsed.AddMonths(DateTime.Now.Month - 1) : parsed.AddMonths(int.Parse(month) - 1);
            if (dayWeek == "*") {
                parsed = (dayMonth == "*") ? parsed.AddDays(DateTime.Now.Day - 1) : parsed.AddDays(double.Parse(dayMonth) - 1);
            } else {
                // A weekday field picks its next occurrence, today included: on Wednesday (3), "5"
                // adds (5-3+7)%7 = 2 days to reach Friday.
                parsed = parsed.AddDays(DateTime.Now.Day - 1 + (int.Parse(dayWeek) - (int)DateTime.Now.DayOfWeek + 7) % 7);
            }
            parsed = (hours == "*") ? parsed.AddHours(DateTime.Now.Hour) : parsed.AddHours(double.Parse(hours));
            parsed = (minutes == "*") ? parsed.AddMinutes(DateTime.Now.Minute) : parsed.AddMinutes(double.Parse(minutes));
            parsed = (seconds == "*") ? parsed.AddSeconds(DateTime.Now.Second) : parsed.AddSeconds(double.Parse(seconds));

            // For "0 30 18 * * *", parsed is today at 18:30:00, and delay is its gap in seconds
            // from the current timestamp.
            delay = (parsed - Utilities.Helpers.UNIX_EPOCH).TotalSeconds - Utilities.Helpers.GetTimestamp();

            if (delay < 0) {
                // Only an entry whose month, day-of-month and weekday are all '*' rolls forward a
                // day; a past time with any fixed date field keeps its negative delay and is not
                // scheduled.
                if (month == "*" && dayWeek == "*" && dayMonth == "*") {
                    parsed = parsed.AddDays(1);
                }
                delay = (parsed - Utilities.Helpers.UNIX_EPOCH).TotalSeconds - Utilities.Helpers.GetTimestamp();
            }

            if (delay > 0) {
               MobileNotification.Create(GetHappyTimeType(i), bar, title, description, (int)delay);
            }
            i++;
        }
    }

    /// <summary>
    /// Maps slots 1 to 5 to distinct identifiers; any other value falls back to slot 1's.
    /// </summary>
    private int GetHappyTimeType(int i) {
        var type = 0;
        switch (i) {
            case 1:
                type = 43363;
                break;
            case 2:
                type = 43364;
                break;
            case 3:
                type = 43365;
                break;
            case 4:
                type = 43366;
                break;
            case 5:
                type = 43367;
                break;
            default:
                type = 43363;
                break;
        }
        return type;
    }
}
