/*
 * Says whether gold or dia was gained or spent.
 */
public enum GoodsRetentionType
{
    Get,
    Used
}
