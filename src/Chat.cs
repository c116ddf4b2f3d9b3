/*
 * Holds one conversation's local state with a single opponent, stored as JSON in a file named
 * "chat" plus the chat id, and pushes outgoing messages to the Firebase Realtime Database under
 * chats/chat_st/ plus the opponent id. A sent message is staged in TMPMsgList keyed by its Ts. The
 * sync step then copies each unsynced message into MsgList, pushes it, marks it synced and saves
 * the file. Loading drops staged entries that were already synced.
 */
using Firebase.Database;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using PSSharedData;

public class Chat
{
    private ChatLocalData _chatLocalData;
    public ChatLocalData ChatLocalData
    {
        get { return _chatLocalData; }
    }

    private string _oppSyncId = "";
    private bool _subscribedForNewMessages = false;
    private DatabaseReference _databaseReference;

    public Chat(string oppSyncId)
    {
        _oppSyncId = oppSyncId;
        if (_chatLocalData == null)
        {
            _chatLocalData = new ChatLocalData();
        }
        // The file name is derived from ChatId, so it has to be set here before any load or save.
        _chatLocalData.ChatId = ChatManager.instance.GetChatId(oppSyncId);
    }

    public void SaveChatLocally()
    {
        string data = JsonConvert.SerializeObject(_chatLocalData);
        Util.WriteTextToFile("chat" + _chatLocalData.ChatId, data);
    }

    public void LoadChatFromLocal()
    {
        string data = Util.LoadTextFromFile("chat" + _chatLocalData.ChatId, true);
        if (!string.IsNullOrEmpty(data))
        {
            _chatLocalData = JsonConvert.DeserializeObject<ChatLocalData>(data);
        }

        CleanTmpMsgList();

        if (_chatLocalData == null)
        {
            _chatLocalData = new ChatLocalData();
        }
    }

    /// <summary>
    /// Records the positions of synced entries and removes them from the highest index down, so
    /// earlier removals don't shift positions still to be removed; for synced entries at 0 and 2,
    /// index 2 goes first, then 0.
    /// </summary>
    private void CleanTmpMsgList()
    {
        List<int> tmpChatListItems = new List<int>();
        int i = 0;
        foreach (var listEntry in _chatLocalData.TMPMsgList)
        {
            if (listEntry.Value.Synced)
            {
                tmpChatListItems.Add(i);
            }
            i++;
        }

        for (int j = tmpChatListItems.Count - 1; j >= 0; j--)
        {
            _chatLocalData.TMPMsgList.RemoveAt(tmpChatListItems[j]);
        }
    }

    public void SendChatMessage(Message message)
    {
        // A message whose Ts is already staged is ignored.
        if (_chatLocalData.TMPMsgList.ContainsKey(message.Ts))
        {
            // DONT ALLOW SAME MESSAGES.
        }
        else
        {
            message.ChatId = _chatLocalData.ChatId;
            message.St = ServerValue.Timestamp;

            _chatLocalData.TMPMsgList.Add(message.Ts, message);

            SyncMessageInFirebase();
        }
    }

    private void SyncMessageInFirebase()
    {
        foreach (var item in _chatLocalData.TMPMsgList)
        {
            Message message = item.Value;
            if (!message.Synced)
            {
                if (!_chatLocalData.MsgList.ContainsKey(message.Ts))
                {
                    _chatLocalData.MsgList.Add(message.Ts, message);
                }

                var json = new JSONObject();
                message.ConvertToJsonObject(json);

                JSONObject serverTimestamp = new JSONObject();
                // Firebase replaces a child of the form {".sv": "timestamp"} with its own server
                // time when writing, so "st" holds server time rather than the client's clock.
                serverTimestamp.AddField(".sv", "timestamp");
                json.AddField("st", serverTimestamp);
                string jsonstring = json.ToString();

                DatabaseReference rootRef = FirebaseDB.getDBRef();
                // When the opponent is in the muted-by list, nothing is pushed, but the message
                // still goes into MsgList and is marked synced below.
                if (!ChatManager.instance.CheckIfPlayerExistsInMutedByList(_oppSyncId))
                {
                    if (rootRef != null)
                    {

                        DatabaseReference dbRef = rootRef.Child("chats/chat_st").Child(_oppSyncId).Push();
                        dbRef.SetRawJsonValueAsync(jsonstring).ContinueWith(task =>
                        {
                            if (task.IsCompleted)
                            {
                            }
                            if (task.IsCanceled)
                            {
                            }
                            if (task.IsFaulted)
                            {
                            }
                        });
                    }
                }
            }
            // Every staged entry ends up marked synced here, whether or not a push was made and
            // whatever the outcome of the asynchronous write.
            message.Synced = true;
        }
        SaveChatLocally();
    }
}
