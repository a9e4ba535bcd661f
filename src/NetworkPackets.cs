/*
 * Defines the JSON packet shapes: every packet carries a header string naming its PacketHeader,
 * and the player-info packet adds nine equipment indexes and a country code.
 */
using UnityEngine;
using SA.Common.Pattern;
using LitJson;
using Assets.Scripts;

public class JsonPacketBase
{
    public string header;
}

public class Packet_PlayerInfo : JsonPacketBase
{
    // item-base-index requirements
    public int ball;
    public int hair;
    public int glasses;
    public int top;
    public int bottom;
    public int socks;
    public int shoes;
    public int body;
    public int hairColor;
    public string countryCode;
}
