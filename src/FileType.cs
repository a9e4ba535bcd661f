/*
 * Names the kinds of file Common.ResourceLoad is asked for.
 */
public enum FileType
{
    json,
    prefab,
    psd
}
