// Stand-in for the OneSignal push plug-in: a posted notification is recorded, not sent, and answered from what it holds.
using System.Collections.Generic;

public class OneSignal
{
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

    // For tests: every notification handed over, in order.
    public static readonly List<Dictionary<string, object>> Posted = new List<Dictionary<string, object>>();

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess onSuccess, OnPostNotificationFailure onFailure)
    {
        Posted.Add(data);
        List<string> players = data.ContainsKey("include_player_ids") ? data["include_player_ids"] as List<string> : null;
        int recipients = players == null ? 0 : players.FindAll(p => !string.IsNullOrEmpty(p)).Count;
        if (recipients == 0)
        {
            if (onFailure != null)
                onFailure(new Dictionary<string, object>() { { "errors", new List<string>() { "All included players are not subscribed" } } });
            return;
        }
        if (onSuccess != null)
            onSuccess(new Dictionary<string, object>() { { "id", Posted.Count.ToString() }, { "recipients", recipients } });
    }
}
