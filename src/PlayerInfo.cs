/*
 * A Facebook player shown on the map: the account id and the picture, once fetched.
 */
using UnityEngine;

public class PlayerInfo
{
    public string facebookId;
    public Texture2D avatar;
}
