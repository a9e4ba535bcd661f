/*
 * Names what a daily reward pays.
 */
public enum RewardType
{
    Gold,
    Dia
}
