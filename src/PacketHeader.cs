/*
 * Names the multiplayer packets; NetworkManager gives each a handler.
 */
public enum PacketHeader
{
    SendPlayerInfo,
    Size
}
