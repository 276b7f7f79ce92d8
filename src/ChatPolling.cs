/*
 * Sends the chat poll notification on the first frame and then about every five seconds, counting
 * down by frame time.
 */
using UnityEngine;
using JALVEDOR.NC;

public class ChatPolling : MonoBehaviour
{
    private float pollCool = -1f;

    void Update()
    {
        if (pollCool < .0f)
        {
            pollCool = 5f; // 5 seconds
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_POLL");
        }
        else
        {
            pollCool -= Time.deltaTime;
        }
    }
}
