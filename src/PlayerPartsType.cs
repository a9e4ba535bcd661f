/*
 * Names the parts a player wears, in the order of UserInfo.equipItemIndexs (Body and HairColor hold
 * colour indexes, the others item indexes). Start stands for the whole player.
 */
public enum PlayerPartsType
{
    Start,
    Glasses,
    Body,
    Hair,
    HairColor,
    Top,
    Bottom,
    Socks,
    Shoes,
    Ball,
    Count
}
