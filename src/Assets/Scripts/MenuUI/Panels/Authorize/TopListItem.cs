/*
 * Fills one leaderboard row from a place, a player id and a distance. Places 1 to 3 get a medal
 * sprite and a matching frame, while later places show the number as text with a smaller frame.
 * The name and avatar come from the friends list when the id is a friend, or from the current
 * user's data when the id is the player's own. The avatar image is downloaded in a coroutine and
 * applied through a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;

public class TopListItem : MonoBehaviour {
    [SerializeField]
    private Image placeImage;
    [SerializeField]
    private Text placeText;
    [SerializeField]
    private Image frame;
    [SerializeField]
    private Image avatar;
    [SerializeField]
    private Text name;
    [SerializeField]
    private Text score;
    [SerializeField]
    private GameObject youLabel;
    [SerializeField]
    private List<Sprite> placeSprites;
    [SerializeField]
    private List<Sprite> frameSprites;

    public void Load(int place, string pid, int distance){
        // Places 1, 2 and 3 use index place-1 in both sprite lists, so each list needs three
        // entries for medals, and frameSprites needs a fourth for every other place.
        switch (place)
        {
            case 1:
                placeImage.sprite = placeSprites[0];
                placeImage.SetNativeSize();
                placeImage.gameObject.SetActive(true);
                placeText.gameObject.SetActive(false);
                frame.sprite = frameSprites[0];
                break;
            case 2:
                placeImage.sprite = placeSprites[1];
                placeImage.SetNativeSize();
                placeImage.gameObject.SetActive(true);
                placeText.gameObject.SetActive(false);
                frame.sprite = frameSprites[1];
                break;
            case 3:
                placeImage.sprite = placeSprites[2];
                placeImage.SetNativeSize();
                placeImage.gameObject.SetActive(true);
                placeText.gameObject.SetActive(false);
                frame.sprite = frameSprites[2];
                break;
            // For example, place 7 hides the medal image, shows the text 7, uses frameSprites[3]
            // and shrinks the frame to 45 by 45; zero or negative places also land here.
            default:
                placeText.text = place.ToString();
                placeText.gameObject.SetActive(true);
                placeImage.gameObject.SetActive(false);
                frame.sprite = frameSprites[3];
                frame.GetComponent<RectTransform>().sizeDelta = new Vector2(45,45);
                break;
        }

        score.text = distance.ToString();

        var token = FriendsManager.GetFriend(pid);

        if (token != null)
        {
            FriendData data = PlatformCurrent.GetFriendData(token);
            name.text = data.name;
            StartCoroutine(LoadAvatar(data.avatar, (sprite) =>
            {
                avatar.sprite = sprite;
            }));
        } else if (pid == PlatformCurrent.GetUserId())
        {
            // Reached only when the id is not a friend but matches the signed-in user; an id
            // matching neither leaves the name and avatar as they were.
            youLabel.SetActive(true);
            name.text = UserData.instance.firstName + " " + UserData.instance.lastName;
            StartCoroutine(LoadAvatar(UserData.instance.avatar, (sprite) =>
            {
                avatar.sprite = sprite;
            }));
        }
    }

    private IEnumerator LoadAvatar(string avatar, Action<Sprite> callback)
    {
        // With a null or empty URL the coroutine ends without calling back, so the avatar keeps
        // its current sprite.
        if (string.IsNullOrEmpty(avatar))
        {
            yield break;
        }

        WWW www = new WWW(avatar);

        yield return www;

        // The sprite spans the whole downloaded texture, with its pivot at the bottom-left corner.
        Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0f, 0f));
        if (callback != null)
            callback(sprite);
    }
}
