/*
 * Remembers which player was chosen for removal and shows their name. When NGUI calls
 * OnRemove_NGUI, it raises OnRemoveConfirm with the stored id and name, but only if something is
 * subscribed.
 */
using UnityEngine;

using System;

public class RemoveFriendConfirm : MonoBehaviour
{
	public UILabel NameLabel;

    public event Action<long, string> OnRemoveConfirm;

    public string PlayerName { get; private set; }
    public long   PlayerId { get; private set; }

    public void SetRemoveUser(long id, string name)
    {
        PlayerId = id;
        PlayerName = name;
        NameLabel.text = name;
    }

    public void OnRemove_NGUI()
    {
        if (OnRemoveConfirm != null)
            OnRemoveConfirm(PlayerId, PlayerName);
    }
}
