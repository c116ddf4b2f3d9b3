/*
 * Serializable state for one chat, saved under fixed JSON property names. It holds the chat id, an
 * unread counter, a disclaimer flag and two message lists keyed by a long timestamp. Both lists
 * use ReverseComparer, so keys are kept in descending order, newest first.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class ReverseComparer<T> : IComparer<T> where T : IComparable<T>
{
    /// <summary>
    /// Negates the normal comparison to reverse the order: Compare(5, 9) gives -(-1) = 1, so 9
    /// sorts before 5.
    /// </summary>
    public int Compare(T obj1, T obj2)
    {
        return -obj1.CompareTo(obj2);
    }
}
[Serializable]
public class ChatLocalData
{
    [JsonProperty("chatId")]
    public string ChatId { get => _chatId; set => _chatId = value; }

    [JsonProperty("msgList")]
    public SortedList<long, Message> MsgList { get => _msgList; set => _msgList = value; }

    [JsonProperty("tmpMsgList")]
    public SortedList<long, Message> TMPMsgList { get => _tmpMsgList; set => _tmpMsgList = value; }

    [JsonProperty("unreadCount")]
    public int UnreadCount { get => _unreadCount; set => _unreadCount = value; }
    
    [JsonProperty("isDisclaimerPromptViewed")]
    public bool IsDisclaimerPromptViewed { get => _isDisclaimerPromptViewed; set => _isDisclaimerPromptViewed = value; }

    private string _chatId = "";
    private int _unreadCount = 0;
    private bool _isDisclaimerPromptViewed = false;
    private SortedList<long, Message> _msgList = new SortedList<long, Message>(new ReverseComparer<long>());
    private SortedList<long, Message> _tmpMsgList = new SortedList<long, Message>(new ReverseComparer<long>());

    /// <summary>
    /// Sets the same defaults as the field initializers, giving each instance its own pair of
    /// descending-ordered lists.
    /// </summary>
    public ChatLocalData()
    {
        _chatId = "";
        _msgList = new SortedList<long, Message>(new ReverseComparer<long>());
        _tmpMsgList = new SortedList<long, Message>(new ReverseComparer<long>());
        _unreadCount = 0;
        _isDisclaimerPromptViewed = false;
    }
}
