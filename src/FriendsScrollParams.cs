/*
 * Holds the friend models that the friends scroll binds to its items; they are not serialized.
 */
using Com.TheFallenGames.OSA.CustomParams;
using System;
using System.Collections.Generic;

[Serializable]
public class FriendsScrollParams : BaseParamsWithPrefab
{
    [NonSerialized]
    public List<FriendDataModel> data = new List<FriendDataModel>();
}
