using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public interface IPlatform
{
	string GetName();
	string GetUserId();
	void Init(Action callback);
	void SignIn(Action<bool, string> successCallback, Action<bool> failCallback);
	void GetMe();
	void GetFriends();
	void GetFriends(Action<List<JToken>> callback);
	FriendData GetFriendData(JToken data);
	void Sync(Action<bool, string> successCallback, Action<bool> failCallback);
	void LogOut();
	void WallPost(string[] param, Action callback);
	void Invite(Action<bool> callback);
}
