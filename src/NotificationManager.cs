/*
 * Shows a timed toast: ShowToast sizes the panel to the text, fades it in through Fader, and
 * schedules HideNotifcation after duration seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationManager : Singleton<NotificationManager>
{
    private string pushToken;
    private string lastMsg; 
    private string toastString;
    private string input;
    public float duration = 3f;
    public GameObject notificationPanel;
    public Text notificationMessage;
    private Fader Fader;
    private AndroidJavaObject currentActivity;
    private AndroidJavaClass UnityPlayer;
    private AndroidJavaObject context;

    public void Start ()
    {
        if (notificationPanel != null)
        {
            // Fader is set only here, so showing and hiding rely on the panel carrying a Fader
            // when Start runs.
            Fader = notificationPanel.GetComponent<Fader>();
        }
    }
    private void HideNotifcation()
    {
        Fader.Hide();
    }
    public void ShowToast(string toastString)
    {
        if(notificationMessage != null && notificationPanel != null)
        {
            // Cancels a pending hide so a new toast stays for its full duration. The width is 8
            // per character plus 100, so 20 characters give 260, with height unchanged.
            CancelInvoke();
            // Set the notification box width based on the length of the message
            notificationPanel.GetComponent<RectTransform>().sizeDelta = 
                new Vector2((toastString.Length*8) + 100 ,notificationPanel.GetComponent<RectTransform>().rect.height);
            notificationMessage.text = toastString;
            notificationPanel.SetActive(true);
            Fader.Show();
            Invoke("HideNotifcation", duration);
        }
    }
}
